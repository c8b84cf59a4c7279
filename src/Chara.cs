using UnityEngine;
using System.Collections.Generic;

// One monster: a player's pal (Save.pals) or an enemy; the same object is used on the battle grid.
public class Chara
{
	public const int LV_MAX = 4;
	private const string COL_ALLY = "#80c0ff";
	private const string COL_ENE = "#ff8080";

	public int kind;
	public int lv;
	public int ex;		// exp inside the current level
	public int hp;
	public int cp;
	public int hosei;	// quest boss bonus, counted as extra levels
	public int ixPal = -1;
	public int masX = -1;
	public int masY;
	public int zanTime;	// CT
	public Vector3 posMonsNext;
	public bool Battling;
	public Monster mons;
	public MiniSts mini;

	private int _group;
	private int[] _sickTurns = new int[Data.SICK_SUU];
	private Chara[] _sickAites = new Chara[Data.SICK_SUU];

	public void Init(int kind, int lv, int ex = 0, int hp = -1, int cp = -1, int hosei = 0)
	{
		this.kind = kind;
		this.lv = lv;
		this.ex = ex;
		this.hosei = hosei;
		ClearSick();
		if (hp < 0) InitHp(); else this.hp = hp;
		if (cp < 0) InitCp(); else this.cp = cp;
	}

	public void InitHp()
	{
		hp = getStsMhp();
	}

	public void InitCp()
	{
		cp = getStsMcp();
	}

	// group 0 = ally, 1 = enemy; line = column, row = row on the grid
	public void InitBtl(int group, int line, int row)
	{
		_group = group;
		masX = line;
		masY = row;
		Battling = true;
		ClearSick();
	}

	// Full CT: faster units (effective speed) wait less; never below 1
	public void InitZanTime(int maxSpd)
	{
		zanTime = Mathf.Max(1, maxSpd - getStsSpd(false));
	}

	public bool isEnabled()
	{
		return Battling && hp > 0;
	}

	public bool IsEne()
	{
		return _group == 1;
	}

	public int GetWaza(int slot)
	{
		int[] wazas = Inf().waza;
		if (slot < 0 || slot >= wazas.Length) return -1;
		return wazas[slot];
	}

	// Exp from lv to lv+1 is lv*100; -1 at the cap
	public int GetExpNext()
	{
		if (lv >= LV_MAX) return -1;
		return lv * 100;
	}

	public string StrLv()
	{
		return StrLv(lv);
	}

	public static string StrLv(int lv)
	{
		return Mathf.Min(lv, LV_MAX).ToString();
	}

	public static string GetStrWithColor(string text, bool isEne)
	{
		return "<color=" + (isEne ? COL_ENE : COL_ALLY) + ">" + text + "</color>";
	}

	// --- stats ---

	private Data.ChrInf Inf()
	{
		return Data.getChrInf(kind);
	}

	// Base value +25% per level above 1 (boss bonus counts as levels)
	private int Sts(int val)
	{
		return val * (lv + hosei + 3) / 4;
	}

	public string getStsNm()
	{
		return Inf().nm;
	}

	public string getStsNmWithColor()
	{
		return GetStrWithColor(getStsNm(), IsEne());
	}

	public Data.ZOKU getStsZoku()
	{
		return Inf().zoku;
	}

	public int getStsMhp()
	{
		return Mathf.Clamp(Sts(Inf().mhp), 1, 255);
	}

	public int getStsMcp()
	{
		return Mathf.Clamp(Sts(Inf().mmp), 1, 255);
	}

	// raw: true = without ailments
	public int getStsAtk(bool raw)
	{
		return Sts(Inf().atk);
	}

	// Darkness halves defence
	public int getStsDef(bool raw)
	{
		int ret = Sts(Inf().def);
		if (!raw && IsSick(Data.SICK.yami)) ret >>= 1;
		return ret;
	}

	// Plant halves speed
	public int getStsSpd(bool raw)
	{
		int ret = Sts(Inf().spd);
		if (!raw && IsSick(Data.SICK.plnt)) ret >>= 1;
		return ret;
	}

	public int getStsCost()
	{
		return Inf().cost;
	}

	// --- hp / cp ---

	public void addHp(int d)
	{
		hp = Mathf.Clamp(hp + d, 0, getStsMhp());
	}

	public void addCp(int d)
	{
		cp = Mathf.Clamp(cp + d, 0, getStsMcp());
	}

	// +1 CP at the start of the unit's turn
	public void incCp()
	{
		addCp(1);
	}

	// --- mini status ---

	public void AnimHp(int hpFrom, int hpTo, float delay, float time)
	{
		float mhp = getStsMhp();
		mini.AnimHp(hpFrom / mhp, hpTo / mhp, delay, time);
	}

	public void ReposMini()
	{
		ReposMini(new Vector3(mons.X, mons.Y, 0));
	}

	// pos: 2D camera world position; the panel sits on it in canvas space
	public void ReposMini(Vector3 pos)
	{
		mini.transform.position = new Vector3(Data.camera2uiX(pos.x), Data.camera2uiY(pos.y), mini.transform.position.z);
	}

	public void ViewMini()
	{
		mini.SetHp((float)hp / getStsMhp());
		mini.SetLv(StrLv(), hosei);
	}

	// --- ailments: turns left include the final wear-off tick ---

	private void ClearSick()
	{
		for (int i = 0; i < _sickTurns.Length; i++)
		{
			_sickTurns[i] = 0;
			_sickAites[i] = null;
		}
	}

	public bool IsSick(Data.SICK sick)
	{
		return _sickTurns[(int)sick] > 0;
	}

	public void SickStart(Data.SICK sick, Chara aite)
	{
		int ix = (int)sick;
		_sickTurns[ix] = Data.SICK_TURN[ix] + 1;
		_sickAites[ix] = aite;
		mons.SetColSick(ix, Data.SICK_COL[ix]);
	}

	public void SickStop(Data.SICK sick)
	{
		int ix = (int)sick;
		_sickTurns[ix] = 0;
		_sickAites[ix] = null;
		mons.DelColSick(ix);
	}

	public int SickTurn(int ixSick)
	{
		return _sickTurns[ixSick];
	}

	// One tick; true when the ailment has run out
	public bool SickUpdate(int ixSick)
	{
		_sickTurns[ixSick]--;
		return _sickTurns[ixSick] <= 0;
	}

	public Chara SickAite(int ixSick)
	{
		return _sickAites[ixSick];
	}

	// --- decks ---

	public bool IsDeck()
	{
		for (int i = 0; i < Save.decks.Length; i++)
		{
			if (IsDeck(i)) return true;
		}
		return false;
	}

	public bool IsDeck(int no)
	{
		if (ixPal < 0 || no >= Save.decks.Length) return false;
		return System.Array.IndexOf(Save.decks[no], ixPal) >= 0;
	}

	// IsDeck reads Save.decks live, so only the slot is kept
	public void SetDecks(int ixPal)
	{
		this.ixPal = ixPal;
	}

	public void Log()
	{
		Util.Log("Chara#Log kind=" + kind + " lv=" + lv + " hosei=" + hosei + " hp=" + hp + "/" + getStsMhp() + " cp=" + cp + "/" + getStsMcp()
			+ " atk=" + getStsAtk(true) + " def=" + getStsDef(true) + " spd=" + getStsSpd(true));
	}

	// --- sorting: key k is the entry Data.NM_SORT[k]: 0 No., 1 LV, 2 HP, 3 MP, 4 ATK, 5 DEF, 6 SPD, 7 COST; sort < 0 reverses ---

	private static int KeyZkn(Data.ChrInf inf, int k)
	{
		switch (k)
		{
			case 2: return inf.mhp;
			case 3: return inf.mmp;
			case 4: return inf.atk;
			case 5: return inf.def;
			case 6: return inf.spd;
			case 7: return inf.cost;
			default: return inf.srt;
		}
	}

	// Summon list menu: sort 1 is NM_SORT[0], sort n >= 2 is NM_SORT[n] (entry 1 is not offered)
	public static void SortZkn(List<Data.ChrInf> lis, int sort)
	{
		int a = Mathf.Abs(sort);
		int k = (a == 1) ? 0 : a;
		int dir = (sort < 0) ? -1 : 1;
		lis.Sort((c1, c2) =>
		{
			int r = KeyZkn(c1, k).CompareTo(KeyZkn(c2, k)) * dir;
			if (r == 0) r = c1.srt.CompareTo(c2.srt);
			if (r == 0) r = c1.ixPal.CompareTo(c2.ixPal);
			return r;
		});
	}

	// Unit list: by No., then slot; empty slots last (the list only sorts with 0, so sort is not read)
	public static void Sort(Chara[] chrs, int sort)
	{
		System.Array.Sort(chrs, (c1, c2) =>
		{
			if (c1 == null || c2 == null) return (c1 == null).CompareTo(c2 == null);
			int r = c1.Inf().srt.CompareTo(c2.Inf().srt);
			if (r == 0) r = c1.ixPal.CompareTo(c2.ixPal);
			return r;
		});
	}
}
