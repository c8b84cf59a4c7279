/*
 * Holds the whole player save as static state and writes it to, and reads it from, one binary
 * record. The state covers money, stock limits, per-kind records, party, items, flags, decks,
 * per-stage results, survival values and quests. Init builds fresh state and must run before
 * BinLoad, which reads mostly into the arrays Init allocated. LoadDt and SaveDt pair the binary
 * I/O with rebuilding the derived stage-clear counts and sg flags, in that order. Records
 * alternate between two files under the persistent data path, or go to PlayerPrefs as Base64 when
 * there is no path. Settings such as sound, volumes and battle speed are kept in PlayerPrefs and
 * written as they change.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Facebook.Unity;
using BInternal;

public class Save : MonoBehaviour {

	/// <summary>
	/// Format number written first by BinSave. BinLoad compares the stored number against
	/// thresholds from 12 up to this value to decide which fields are present, so a new field needs
	/// a higher number here and a matching gate in BinLoad.
	/// </summary>
	private const int SV_VER = 33;

	public const int MAX_CAPITAL = 999999999;
	public const int MIN_CAPITAL = 1000;
	private const int FIRST_CAPITAL = 150;

	private const int FIRST_STOCK = 3;
	public  const int MAX_STOCK = 99;
	public  const int MAX_STOCK_ADD = 5;

	public  const int MAX_SUU_REKI = 9999;
	public  const int MAX_SUU_WIN = 9999;

	private const int LEN_PSWD_ONLY = 9;
	public const int SUU_LV_STG = 4;


	/// <summary>
	/// Kinds Init puts in the party, one per pal slot from 0. As declared the array is empty, so a
	/// new game starts with no party member.
	/// </summary>
	public static int[] FIRST_CHRS = new int[0] {};
	/// <summary>
	/// Kinds Init marks with asrt 1 in their records, without adding a party member.
	/// </summary>
	static int[] FIRST_ZKNS = new int[1] { 20 };
	/// <summary>
	/// Nonzero once state exists. Init does nothing while it is nonzero, and ClearDt zeroes it so
	/// Init rebuilds. It is saved and loaded next to SV_VER.
	/// </summary>
	static int svVer = 0;
	/// <summary>
	/// Pending error texts, one per kind. SetErrSv, SetErrLd and SetErrAny set them, and MsgIfErr
	/// shows one and clears it.
	/// </summary>
	static string ermsg_save = null;
	static string ermsg_load = null;
	static string ermsg_other = null;

	static long timeStart = 0;	//初めて遊んだ時刻
	static long timeSv = 0;	//ここまで保存した時刻

	static string playerName = null;
	static string playerPswd = null;
	static int capital;
	static int maxCapital;
	static int suuStock;
	static int suuStockCanAdd;
	static int suuStockAdded;


	/// <summary>
	/// Per-kind record. Because suus is an array, every copy of the struct shares the same
	/// counters, so writing rc.suus[i] on a copy changes the stored record, while writing rc.asrt
	/// on a copy does not.
	/// </summary>
	public struct RekiChara
	{
		public int asrt;	//0:ごめちん,1:発見,2:ペア,3:仲魔
		public int[] suus;	//[NORMAL,TRY,WIN,NEXT]
		public RekiChara(int a) {
			this.asrt = a;
			this.suus = new int[4];
			for( int i=0 ; i<this.suus.Length ; ++i ) {
				this.suus[i] = 0;
			}
		}
	}
	/// <summary>
	/// One record per kind, sized by Data.getSuuChr() and indexed by kind. BinSave writes it
	/// without a length, so BinLoad only reads it correctly with the same count.
	/// </summary>
	static RekiChara[] rekiChrs;

	/// <summary>
	/// Win and lose counts for one stage. areas is indexed [area][stage], and both counts are saved
	/// as shorts.
	/// </summary>
	public struct Area
	{
		public int suuWin;
		public int suuLose;
	}
	/// <summary>
	/// Count per item index, where -1 means never obtained. IxItm maps item ids to these indices.
	/// </summary>
	static int[] itms;
	public static int[] vals;
	public static bool[] flgs;
	/// <summary>
	/// Length Init gives flgs.
	/// </summary>
	const int MAX_SUU_FLG = 20;

	public static Chara[] pals;	//MAX_STOCK
	public static int[][] decks;
	public static bool[] activeAreas;
	public static Area[][] areas;
	public static int	survArea;//nagative:ni resume
	public static int	survNow;
	public static int   survItm;
	/// <summary>
	/// One entry per area, allocated next to areas. BinSave and BinLoad handle these arrays without
	/// a length of their own.
	/// </summary>
	public static int[] survs;
	public static int[] survSumis;
	public static int[] areaWaits;

	/// <summary>
	/// Stored by value in quests. Changing one means reading it, editing the copy and writing it
	/// back at its index.
	/// </summary>
	public struct Quest
	{
		public int id;
		public bool isNet;
		public QSTS sts;
		public long dt;
		public int suuHassei;
		public int suu;
		public int suuClr;
	}
	public enum QSTS { rest, start, win, none }
	public static List<Quest> quests;

	/// <summary>
	/// Index in quests of the quest being played, or -1 when none is.
	/// </summary>
	public static int qno;
	public static int qround;	//0-origin

	public static bool NeedRepaintItm;


	//------------------

	public Save()
	{
	}

	//------------------


	public static RekiChara GetRekiChr(int kind)
	{
		// Returns a copy of the struct; only its suus array is shared with the stored record.
		return rekiChrs[kind];
	}
	public static void SetRekiChr(int kind, RekiChara val)
	{
		rekiChrs[kind] = val;
	}
	/// <summary>
	/// Adds one to counter ixSuu of the record for kind and stops at MAX_SUU_REKI (9999), returning
	/// false at the cap. It writes through the shared suus array, so no SetRekiChr call is needed.
	/// </summary>
	public static bool IncSuuReki(int kind, int ixSuu)
	{
		RekiChara rc = GetRekiChr(kind);
		int suu = rc.suus[ixSuu];
		if( suu < MAX_SUU_REKI ) {
			suu++;
			rc.suus[ixSuu] = suu;
			return true;
		}
		return false;
	}

	//指定系統のひとつが、仲魔になっているか
	public static bool OkKeitou(int kei)
	{
		// Scans every kind for one with nonzero srt, a Keitou equal to kei, and a nonzero asrt in
		// the record at its ixPal.
		int suuChr = Data.getSuuChr();
		for( int kind=0 ; kind<suuChr ; ++kind ) {
			Data.ChrInf ci = Data.getChrInf0(kind);
			if( ci.srt == 0 ) continue;//not folder
			if( kei != (int)ci.Keitou ) continue;
			RekiChara rc = GetRekiChr(ci.ixPal);	//getchrinf
			if( rc.asrt == 0 ) continue;
			return true;
		}
		return false;
	}

	///////////////////////
	//property static

	public static int Capital {
		get { return capital; }
		// Clamps to MAX_CAPITAL. A value above the current maximum raises MaxCapital and sets
		// flgs[17]; for example 2000 against a maximum of 1500 makes the maximum 2000. There is no
		// lower bound.
		set {
			capital = Mathf.Min(value, MAX_CAPITAL);
			if( capital > MaxCapital ) {
				maxCapital = capital;
				flgs[17] = true;
			}
		}
	}

	public static int MaxCapital {
		get { return maxCapital; }
		set { maxCapital = value; }
	}

	public static int SuuStock {
		get { return suuStock; }
		set { suuStock = value; }
	}
	public static int SuuStockCanAdd {
		get { return suuStockCanAdd; }
		set { suuStockCanAdd = value; }
	}
	public static int SuuStockAdded {
		get { return suuStockAdded; }
		set { suuStockAdded = value; }
	}

	public static string PlayerPswd {
		get {
			// Joins the password with timeStart in decimal; PswdFromStr returns this same form
			// from a code built by GetStrPswd.
			return playerPswd + timeStart;
		}
	}
	/// <summary>
	/// Builds the shareable code: the password, then timeStart's 8 bytes (least significant first)
	/// in Base64 with the padding removed. 8 bytes encode to 12 characters ending in one '=', so
	/// the suffix is 11 characters long.
	/// </summary>
	public static string GetStrPswd()
	{
		byte[] b = new byte[8];
		for( int i=0 ; i<b.Length ; ++i ) {
			b[i] = (byte)((timeStart >> (i<<3)) & 0xff);
		}
		string base64 = Convert.ToBase64String(b);
		base64 = base64.Replace("=", string.Empty);
		return playerPswd + base64;
	}
	/// <summary>
	/// Reverses GetStrPswd. The first LEN_PSWD_ONLY (9) characters are the password and the rest is
	/// Base64 with its padding restored. For example, an 11-character suffix gives 11 % 4 = 3, so
	/// "====".Substring(3) adds one '=' to make 12. Returns null when the input is shorter than 10
	/// characters, fails to decode, or does not give exactly 8 bytes.
	/// </summary>
	public static string PswdFromStr(string str)
	{
		if( str.Length < (LEN_PSWD_ONLY + 1) ) return null;
		string plpass = str.Substring(0, LEN_PSWD_ONLY);
		string base64 = str.Substring(LEN_PSWD_ONLY);
		int as64 = base64.Length % 4;
		if( as64 > 0 ) {
			base64 += "====".Substring(as64);
		}
		try {
			byte[] b = Convert.FromBase64String(base64);
			if( b.Length != 8 ) return null;
			long tmSt = 0;
			long mul64 = 1;
			for( int i=0 ; i<b.Length ; ++i ) {
				// Rebuilds the value least significant byte first, mirroring the shifts in
				// GetStrPswd.
				tmSt += b[i] * mul64;
				mul64 = mul64 * 256;
			}
			return plpass + tmSt.ToString();
		}
		catch( Exception ex ) {
			print(ex.Message);
			return null;
		}
	}

	/////////////////////


	public static string StrRen(int suu)
	{
		// Chooses one text for 0 or less, one for exactly 1, and one for larger counts with the
		// count inserted.
		if( suu <= 0 ) {
			return Data.g("ren0");
		}
		else if( suu == 1 ) {
			return Data.g("ren1");
		}
		return Data.g("renof", suu.ToString());
	}

	////////////////////

	public static void LoadDt()
	{
		// MakeSuuStgClr must run before MakeSgs, because MakeSgs reads the counts it builds.
		BinLoad();
		MakeSuuStgClr();
		MakeSgs();
	}
	public static void SaveDt()
	{
		BinSave();
		MakeSuuStgClr();
		MakeSgs();
	}
	public static void ClearDt()
	{
		// With svVer at 0, Init's guard lets it rebuild fresh state.
		svVer = 0;
		Init();
	}

	/// <summary>
	/// Shows at most one pending error per call, checking save, then load, then other; it clears
	/// the one shown and returns true. The report button sends the text by mail, and after a load
	/// error it also quits the app.
	/// </summary>
	public static bool MsgIfErr()
	{
		if( ermsg_save != null ) {
			string msg = ermsg_save;
			msg += "\nAPI=" + Util.GetAndroidAPILevel();
			AlertViewController.Show(Data.g("sver"), Data.g("sverex") + "\n" + msg,
				new AlertViewOptions()
				{
					cancelButtonTitle = Data.g("erok"),
					okButtonTitle = Data.g("erhkk"),
                    okButtonDelegate = () => {
						Util.goMail(Data.g("hkksbj", Data.g("appnm"), Util.VER) + " " + Data.g("hkksbjsv"), msg);
					}
				}
			);
			ermsg_save = null;
			return true;
		}
		if( ermsg_load != null ) {
			string msg = ermsg_load;
			AlertViewController.Show(Data.g("lder"), Data.g("lderex") + "\n" + msg,
				new AlertViewOptions()
				{
					cancelButtonTitle = Data.g("erok"),
					okButtonTitle = Data.g("erhkk"),
                    okButtonDelegate = () => {
						Util.goMail(Data.g("hkksbj", Data.g("appnm"), Util.VER) + " " + Data.g("hkksbjld"), msg);
						Application.Quit();
					}
				}
			);
			ermsg_load = null;
			return true;
		}
		if( ermsg_other != null ) {
			string msg = ermsg_other;
			AlertViewController.Show("Error", msg,
				new AlertViewOptions()
				{
					cancelButtonTitle = Data.g("cls"),
					okButtonTitle = Data.g("erhkk"),
                    okButtonDelegate = () => {
						Util.goMail(Data.g("hkksbj", Data.g("appnm"), Util.VER) + " " + Data.g("hkksbjer"), msg);
					}
				}
			);
			ermsg_other = null;
			return true;
		}
		return false;
	}

	static void SetErrSv(string msg)
	{
		ermsg_save = msg;
	}
	static void SetErrLd(string msg)
	{
		ermsg_load = msg;
	}
	public static void SetErrAny(string msg)
	{
		ermsg_other = msg;
	}

	/// <summary>
	/// Name of the file holding the last completed save, "/bin" or "/bin1", chosen by the sf_svd
	/// preference. GetNmNextSv returns the other name, so each save writes to the file not
	/// currently marked as loaded.
	/// </summary>
	static string GetNmSaved()
	{
		string fn = "/bin";
		if( PlayerPrefs.GetInt("sf_svd") == 1 ) {
			fn += "1";
		}
		return fn;
	}
	static string GetNmNextSv()
	{
		string fn = "/bin";
		if( PlayerPrefs.GetInt("sf_svd") != 1 ) {
			fn += "1";
		}
		return fn;
	}

	/// <summary>
	/// Flips sf_svd so the file just written becomes the one BinLoad reads.
	/// </summary>
	static void NextNmSaved()
	{
		if( PlayerPrefs.GetInt("sf_svd") != 1 ) {
			PlayerPrefs.SetInt("sf_svd", 1);
		}
		else {
			PlayerPrefs.SetInt("sf_svd", 0);
		}
		PlayerPrefs.Save();
	}
	const string PK_SVDT = "svdt";

	/// <returns>the save bytes when onlyGet is true, otherwise null</returns>
	public static byte[] BinSave(bool onlyGet=false)
	{
		// Writes the whole state. With onlyGet the bytes are returned; with no persistent path
		// they go to PlayerPrefs under PK_SVDT as Base64; otherwise they go to the spare file.
		// Errors are stored with SetErrSv rather than thrown. Field order and widths here must
		// match BinLoad exactly.
		FileStream fs = null;
		MemoryStream ms = null;
		BinaryWriter sv = null;
		try {
			Util.Log("Save#BinSave onlyGet="+onlyGet + " path="+GetPath());
			if( onlyGet || GetPath().Length == 0 ) {	//PlayerPrefs
				ms = new MemoryStream(4000);
				sv = new BinaryWriter(ms);
			}
			else {
				string fp = GetPath() + GetNmNextSv();
				fs = new FileStream(fp, FileMode.Create, FileAccess.Write);
				sv = new BinaryWriter(fs);
			}
			// Header: format number, time of saving, svVer, timeStart, name and password.
			sv.Write(SV_VER);
			sv.Write(Util.GetNowTime());
			sv.Write(svVer);
			sv.Write(timeStart);
			sv.Write(playerName);
			sv.Write(playerPswd);
			sv.Write(Capital);
			sv.Write(MaxCapital);
			sv.Write(SuuStock);
			sv.Write(SuuStockCanAdd);
			sv.Write(SuuStockAdded);
			// rekiChrs and pals go out without lengths. BinLoad loops over its own arrays, so
			// their sizes must be the same on both sides.
			for( int i=0 ; i<rekiChrs.Length ; ++i ) {
				RekiChara rc = rekiChrs[i];
				sv.Write((byte)rc.asrt);
				int cnt = rc.suus.Length;
				for( int s=0 ; s<cnt ; ++s ) {
					sv.Write((short)rc.suus[s]);
				}
			}
			for( int i=0 ; i<pals.Length ; ++i ) {
				Chara ch = pals[i];
				if( ch == null ) {
					// 255 marks an empty pal slot. Otherwise kind, lv, hp and cp are narrowed to
					// bytes and ex to a short, so larger values wrap.
					sv.Write((byte)255);
				}
				else {
					sv.Write((byte)ch.kind);
					sv.Write((byte)ch.lv);
					sv.Write((short)ch.ex);
					sv.Write((byte)ch.hp);
					sv.Write((byte)ch.cp);
				}
			}
			// Each count goes out as one byte, so -1 is written as 255.
			sv.Write(itms.Length);
			for( int i=0 ; i<itms.Length ; ++i ) {
				sv.Write((byte)itms[i]);
			}
			sv.Write(vals.Length);
			for( int i=0 ; i<vals.Length ; ++i ) {
				sv.Write((short)vals[i]);
			}
			sv.Write(flgs.Length);
			for( int i=0 ; i<flgs.Length ; ++i ) {
				sv.Write(flgs[i]);
			}
			// Each deck writes its slot count as a byte, then each slot as a byte, so 255 empty
			// slots are kept.
			sv.Write(decks.Length);
			for( int i=0 ; i<decks.Length ; ++i ) {
				sv.Write((byte)decks[i].Length);
				for( int j=0 ; j<decks[i].Length ; ++j ) {
					sv.Write((byte)decks[i][j]);
				}
			}
            sv.Write(areas.Length);
            for( int i=0 ; i<areas.Length ; ++i ) {
				sv.Write(activeAreas[i]);
				sv.Write((byte)areas[i].Length);
				for( int j=0 ; j<areas[i].Length ; ++j ) {
					Area area = areas[i][j];
					sv.Write((short)area.suuWin);
					sv.Write((short)area.suuLose);
				}
            }
			// The byte cast stores -1 as 255; BinLoad maps values above 127 back to negatives.
			sv.Write((byte)survArea);
			sv.Write(survNow);
			sv.Write((byte)survItm);
			// survs, survSumis and areaWaits carry no length of their own. BinLoad reads them
			// using the area count written before areas, so all three must stay as long as areas.
			for( int i=0 ; i<survs.Length ; ++i ) {
                sv.Write(survs[i]);
            }
			for( int i=0 ; i<survSumis.Length ; ++i ) {
                sv.Write(survSumis[i]);
            }
			for( int i=0 ; i<areaWaits.Length ; ++i ) {
                sv.Write(areaWaits[i]);
            }
			// qno is written as a short and qround as a byte, followed by the quest count and each
			// quest.
			sv.Write((short)qno);
			sv.Write((byte)qround);
			int suuQuest = quests.Count;
			sv.Write((short)suuQuest);
			for( int i=0 ; i<suuQuest ; ++i ) {
				Quest q = quests[i];
				sv.Write(q.id);
				sv.Write(q.isNet);
				sv.Write((byte)q.sts);
				sv.Write(q.dt);
				sv.Write((short)q.suuHassei);
				sv.Write((short)q.suu);
				sv.Write((short)q.suuClr);
			}
			if( ms != null ) {	// if PlayerPrefs
                if( onlyGet ) return ms.ToArray();	//non fbLogin
				string dt = Convert.ToBase64String(ms.ToArray());
				PlayerPrefs.SetString(PK_SVDT, dt);
			}
			else {
				// Every field has been written by this point, so the flag flips to the new file
				// before the old one is deleted. An exception earlier leaves the flag on the
				// previous file. A failed delete is ignored.
				string diNm = GetNmSaved();
				NextNmSaved();
				try {
					File.Delete(GetPath()+diNm);
				}
				catch(Exception) {}
			}
		}
		catch (Exception ex) {
			// The stored message begins with the save path.
			SetErrSv(GetPath()+" "+ex.Message);
			Util.Log("Save#BinSave " + ex.Message);
		}
		finally {
			// Each close catches its own error, so the remaining streams are still closed.
			if( sv != null ) {
				try {
					sv.Close();
				}
				catch(Exception ex2) {
					SetErrSv("sv_bin.close " + ex2.Message);
				}
			}
			if( fs != null ) {
				try {
					fs.Close();
				}
				catch(Exception ex2) {
					SetErrSv("sv_file.close " + ex2.Message);
				}
			}
			if( ms != null ) {
				try {
					ms.Close();
				}
				catch(Exception ex2) {
					SetErrSv("sv_mem.close " + ex2.Message);
				}
			}
		}
		return null;
	}

	static string GetPath()
	{
		string path = Application.persistentDataPath;
		return path;
	}

	/// <summary>
	/// Reads a record into the state Init built. rekiChrs, pals, vals, flgs, areas, survs,
	/// survSumis, areaWaits and quests must already exist, because they are filled in place rather
	/// than reallocated. The source is bin when given, else PlayerPrefs when there is no persistent
	/// path, else the file GetNmSaved names. It returns quietly when no save is found.
	/// </summary>
	public static void BinLoad(byte[] bin=null)
	{
		// Progress marker added to the load error message, showing how far reading got.
		int step = 0;

		FileStream fs = null;
		MemoryStream ms = null;
		BinaryReader ld;
		string path = GetPath();
		if( bin != null || path.Length == 0 ) {
			if( bin == null && !PlayerPrefs.HasKey(PK_SVDT) )	return;
			ms = new MemoryStream(bin!=null ? bin : Convert.FromBase64String(PlayerPrefs.GetString(PK_SVDT)));
			ld = new BinaryReader(ms);
		}
		else {
			path = path + GetNmSaved();
			if( !File.Exists(path) )	return;
			fs = new FileStream(path, FileMode.Open, FileAccess.Read);
			ld = new BinaryReader(fs);
		}


		try {
			int svV = ld.ReadInt32();
			// A record older than format 12 is left unread, and the state stays as Init made it.
			if( svV < 12 )	return;
			timeSv = ld.ReadInt64();
			Util.Log("Save#BinLoad timeSv=" + timeSv);
			svVer = ld.ReadInt32();
			timeStart = ld.ReadInt64();
			playerName = ld.ReadString();
			playerPswd = ld.ReadString();
            // Keeps only LEN_PSWD_ONLY characters, so the password prefix of GetStrPswd stays 9
            // long, as PswdFromStr expects.
            if( playerPswd.Length > LEN_PSWD_ONLY ) {
                playerPswd = playerPswd.Substring(0, LEN_PSWD_ONLY);
            }
			// Setting through Capital clamps the value and can set flgs[17].
			Capital = ld.ReadInt32();
			// Older formats lack these fields, so defaults are filled in instead of reading.
			if( svV < 28 )	MaxCapital = Capital;
			else			MaxCapital = ld.ReadInt32();
			suuStock = ld.ReadInt32();
			if( svV < 27 )	{
				suuStockCanAdd = 0;
				suuStockAdded = 0;
			}
			else			{
				suuStockCanAdd = ld.ReadInt32();
				suuStockAdded = ld.ReadInt32();
			}
			for( int i=0 ; i<rekiChrs.Length ; ++i ) {
				RekiChara rc = rekiChrs[i];
				// SetRekiChr stores the copy with its new asrt. The counters read next go into the
				// array that the stored copy shares.
				rc.asrt = ld.ReadByte();
				SetRekiChr(i, rc);
				int cnt = rc.suus.Length;
				for( int s=0 ; s<cnt ; ++s ) {
					rc.suus[s] = ld.ReadInt16();
                }
			}
			for( int i=0 ; i<pals.Length ; ++i ) {
				Chara ch = null;
				int kind = ld.ReadByte();
				if( kind != 255 ) {
					ch = new Chara();
					// Before format 14, ex was one byte. Before 21 cp is absent, and before 19 hp
					// is absent too; a missing value is passed as -1.
					if( svV < 14 )      ch.Init(kind, ld.ReadByte(), ld.ReadByte(), -1, -1, 0);
					else if( svV < 19 ) ch.Init(kind, ld.ReadByte(), ld.ReadInt16(), -1, -1, 0);
					else if( svV < 21 ) ch.Init(kind, ld.ReadByte(), ld.ReadInt16(), ld.ReadByte(), -1, 0);
					else				ch.Init(kind, ld.ReadByte(), ld.ReadInt16(), ld.ReadByte(), ld.ReadByte(), 0);
				}
				pals[i] = ch;
			}
			// itms is reallocated at the saved length, unlike vals and flgs.
			itms = new int[ld.ReadInt32()];
			for( int i=0 ; i<itms.Length ; ++i ) {
				byte itm = ld.ReadByte();
				itms[i] = Util.Byte2Int(itm);
			}
			// For formats before 13, items -1000 to -1023 (indices 0 to 23) with a count of
			// exactly 0 and item type 1 are raised to 1.
			if( svV < 13 ) {
				for( int i=(-1000) ; i>=(-1023) ; --i ) {
					int ix = IxItm(i);
					if( SuuItm(i) == 0 && Data.getItmInf(ix).type == 1 ) {
						IncItm(ix);
					}
				}
			}
			step = 100;
			int suu = ld.ReadInt32();
			// vals and flgs take at most as many entries as the array holds; entries past the
			// saved count keep their current values.
			for( int i=0 ; (i<suu) && (i<vals.Length) ; ++i ) {
				vals[i] = ld.ReadInt16();
			}
			suu = ld.ReadInt32();
			for( int i=0 ; (i<suu) && (i<flgs.Length) ; ++i ) {
				flgs[i] = ld.ReadBoolean();
			}
			// decks is rebuilt at the saved deck count and slot counts.
			decks = new int[ld.ReadInt32()][];
			for( int i=0 ; i<decks.Length ; ++i ) {
				decks[i] = new int[ld.ReadByte()];
				for( int j=0 ; j<decks[i].Length ; ++j ) {
					decks[i][j] = ld.ReadByte();
				}
			}
            // Areas and stages are filled only up to both the saved counts and the array sizes.
            suu = ld.ReadInt32();
            for( int i=0 ; (i<suu) && (i<areas.Length) ; ++i ) {
				activeAreas[i] = ld.ReadBoolean();
				int suuArea = ld.ReadByte();
				for( int j=0 ; (j<suuArea) && (j < areas[i].Length) ; ++j ) {
					Area area = new Area();
					area.suuWin = ld.ReadInt16();
					area.suuLose = ld.ReadInt16();
					areas[i][j] = area;
				}
            }
            // Survival values exist from format 18, survItm from 32, survSumis from 31 and
            // areaWaits from SV_VER. Absent values are zeroed, except survArea, survNow and survs,
            // which keep their current values before format 18.
            if( svV >= 18 ) {
				survArea = ld.ReadByte();
				// For example, a stored 255 becomes -1, the no-run value.
				if( survArea > 127 )	survArea -= 256;
				survNow = ld.ReadInt32();
				if( svV >= 32 )			survItm = ld.ReadByte();
				else					survItm = 0;
                // The loop reuses suu, the area count read before areas, as the length of these
                // per-area arrays.
                for( int i=0 ; i<suu ; ++i ) {
                    survs[i] = ld.ReadInt32();
                }
            }
            if( svV >= 31 ) {
                for( int i=0 ; i<suu ; ++i ) {
                    survSumis[i] = ld.ReadInt32();
                }
			}
			else {
                for( int i=0 ; i<suu ; ++i ) {
					survSumis[i] = 0;
				}
			}
            if( svV >= Save.SV_VER ) {
                for( int i=0 ; i<suu ; ++i ) {
                    areaWaits[i] = ld.ReadInt32();
                }
			}
			else {
                for( int i=0 ; i<suu ; ++i ) {
					areaWaits[i] = 0;
				}
			}
			//--- quest ---
			if( svV >= MAX_SUU_FLG && svV >= 26 ) {
				// Quest data is present from format 26. Each saved quest overwrites the entry at
				// the same index, so quests must already hold at least that many entries from
				// InitQuests.
				step = 200;
				qno = ld.ReadInt16();
				if( qno > 127 )	qno -= 256;
				++step;
				qround = ld.ReadByte();
				// Sets vals[0] to FIRST_STOCK, as Init does, when it is 0 or less.
				if( vals[0] <= 0 )	vals[0] = FIRST_STOCK;
				++step;
				int suuQuest = ld.ReadInt16();
				step = 250;
				for( int i=0 ; i<suuQuest ; ++i ) {
					Quest q = new Quest();
					q.id = ld.ReadInt32();
					q.isNet = ld.ReadBoolean();
					q.sts = (QSTS) ld.ReadByte();
					q.dt = ld.ReadInt64();
					q.suuHassei = ld.ReadInt16();
					q.suu = ld.ReadInt16();
					q.suuClr = ld.ReadInt16();
					quests[i] = q;
				}
			}
			// With no survival run and no quest in play, every party member's hp and cp are reset.
			if( survArea < 0 && qno < 0 )	InitHps();
			// Older records that already show a win on area 9 stage 5 get one more stock and one
			// more addable stock.
			if( svV < 29 && areas[9][5].suuWin > 0 ) {
				++suuStock;
				++suuStockCanAdd;
			}
			// Before format 30, a positive survs[11] sets flgs[13].
			if( svV < 30 && survs[11] > 0 ) {
				flgs[13] = true;
			}
			step = 900;
			//recovery 160110
			if( svV < 16 && areas[7][7].suuWin > 0 ) {
				RekiChara rc = GetRekiChr(70);
				if( rc.asrt == 0 ) {
					rc.asrt = 1;
					SetRekiChr(70, rc);
					print("リカバリ160110");
				}
			}
			if( svV < 17 && areas[5][11].suuWin > 0 ) {
				int ix = IxItm(-1007);
				if( !SumiItm0(ix) ) {
					IncItm(ix);
					print("リカバリ160119");
				}
			}
		}
		catch (Exception ex) {
			// The error records the path and step. Anything already read stays in the state.
			SetErrLd( GetPath() + " l=" + step + " " + ex.Message );
			Util.Log("Save#BinLoad l="+step + " " + ex.Message);
		}
		finally {
			if( ld != null ) {
				try {
					ld.Close();
				}
				catch(Exception ex2) {
					// Errors while closing are stored as save errors, not load errors.
					SetErrSv("ld_bin.close " + ex2.Message);
				}
			}
			if( fs != null ) {
				try {
					fs.Close();
				}
				catch(Exception ex2) {
					SetErrSv("ld_file.close " + ex2.Message);
				}
			}
			if( ms != null ) {
				try {
					ms.Close();
				}
				catch(Exception ex2) {
					SetErrSv("ld_mem.close " + ex2.Message);
				}
			}
		}

	}


	/// <summary>
	/// True means sound on. It is stored inverted under "mute", so a missing key reads as on.
	/// </summary>
	static bool _flgSound = true;

	public static bool FlgSound {
		get { return _flgSound; }
		set {
			_flgSound = value;
			chgSound();
		}
	}
	static void chgSound()
	{
        // With no AppSound instance this returns before SaveConfig, so the change is then not
        // written to PlayerPrefs.
        if( AppSound.instance == null ) return;
		if( !FlgSound ) {
			AppSound.instance.PauseBgm();
			AppSound.instance.fm.Stop("SE");
		}
		else {
			AppSound.instance.RestartBgm();
		}
		SaveConfig();
	}
	static void SaveConfig()
	{
		PlayerPrefs.SetInt("mute", FlgSound ? 0 : 1);
		PlayerPrefs.Save();
	}
	public static void LoadConfig()
	{
		_flgSound = ( PlayerPrefs.GetInt("mute") != 1 );
	}

	private const float DEFO_VOL_BGM = 0.5f;
	public static float VolBgm {
		get { return PlayerPrefs.GetFloat("VolBgm", DEFO_VOL_BGM); }
		set { PlayerPrefs.SetFloat("VolBgm", value); PlayerPrefs.Save(); }
	}

	private const float DEFO_VOL_SE = 0.5f;
	public static float VolSe {
		get { return PlayerPrefs.GetFloat("VolSe", DEFO_VOL_SE); }
		set { PlayerPrefs.SetFloat("VolSe", value); PlayerPrefs.Save(); }
	}

	public static bool AriAnmWaza {
        // Missing key reads as on.
        get { return PlayerPrefs.GetInt("AnmWaza", 1) == 1; }
        set { PlayerPrefs.SetInt("AnmWaza", value ? 1 : 0 ); PlayerPrefs.Save(); }
    }

	private const float DEFO_SPD_BTL = 0.5f;
	public static float SpdBtl {
		get { return PlayerPrefs.GetFloat("SpdBtl", DEFO_SPD_BTL); }
		set { PlayerPrefs.SetFloat("SpdBtl", value); PlayerPrefs.Save(); }
	}
	private static float WeightBtl()
	{
		// Battle wait factor: 1.9 − 1.8 × SpdBtl. SpdBtl 0 gives 1.9, the default 0.5 gives 1.0,
		// and 1 gives 0.1.
		float v = 1.80f - (SpdBtl * 1.80f) + 0.10f;
		return v;
	}
	public static float GetWeightBtlFloat(float val)
	{
		// Scales a duration by the factor, with a floor of 0.1.
		val = val * Save.WeightBtl();
		if( val < 0.1f )	val = 0.1f;
		return val;
	}
	public static int GetWeightBtlInt(int cnt)
	{
		// Scales a count, rounded down and never below 1. For example, 10 at SpdBtl 0.5 stays 10,
		// and 3 at SpdBtl 1 gives floor(0.3) = 0, which is raised to 1.
		cnt = (int) Mathf.Floor(cnt * WeightBtl());
		if( cnt < 1 ) cnt = 1;
		return cnt;
	}
	
	public static int ZknMenuTgl {
		get { return PlayerPrefs.GetInt("ZknMenuTgl", 0); }
		set { PlayerPrefs.SetInt("ZknMenuTgl", value); PlayerPrefs.Save(); }
	}


	static bool _flgAuto = false;
	static bool _flgOpenBtlSts = true;
	static bool _flgOpenBtlWaza = true;

	public static bool FlgAuto {
		get { return _flgAuto; }
		set {
			_flgAuto = value;
			PlayerPrefs.SetInt("flgAuto", _flgAuto ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
	public static bool FlgOpenBtlSts {
		get { return _flgOpenBtlSts; }
		set {
			_flgOpenBtlSts = value;
			// Stored inverted (0 when true), so LoadGameConfig reads a missing key as true.
			// FlgOpenBtlWaza is stored the same way.
			PlayerPrefs.SetInt("flgOpenBtlSts", _flgOpenBtlSts ? 0 : 1);
			PlayerPrefs.Save();
		}
	}
	public static bool FlgOpenBtlWaza {
		get { return _flgOpenBtlWaza; }
		set {
			_flgOpenBtlWaza = value;
			PlayerPrefs.SetInt("flgOpenBtlWaza", _flgOpenBtlWaza ? 0 : 1);
			PlayerPrefs.Save();
		}
	}


	public static void LoadGameConfig()
	{
		// Reads the fields directly rather than through the setters, so nothing is written back.
		_flgAuto = ( PlayerPrefs.GetInt("flgAuto") != 0 );
		_flgOpenBtlSts = ( PlayerPrefs.GetInt("flgOpenBtlSts") != 1 );
		_flgOpenBtlWaza = ( PlayerPrefs.GetInt("flgOpenBtlWaza") != 1 );
	}

	//---

	public static void SaveSceneCamp()
	{
		// lastStg is also written by SaveSceneBattle, so whichever saves last wins.
		PlayerPrefs.SetInt("lastArea", Main._area);
		PlayerPrefs.SetInt("lastStg", Main._noStg);
		PlayerPrefs.SetInt("sortUnit", CampUnit._sort);
		PlayerPrefs.SetInt("lastQuest", CampQuest._qno);
		PlayerPrefs.Save();
	}
	public static void LoadSceneCamp()
	{
		Main._area = PlayerPrefs.GetInt("lastArea", 0);
		Main._noStg = PlayerPrefs.GetInt("lastStg", -1);
		CampUnit._sort = PlayerPrefs.GetInt("sortUnit", 0);
		CampQuest._qno = PlayerPrefs.GetInt("lastQuest", -1);
	}
	public static void ClearSceneCamp()
	{
		Main._area = 0;
		Main._noStg = -1;
		CampUnit._sort = 0;
		CampQuest._qno = -1;
		SaveSceneCamp();
	}

	public static void SaveSceneBattle()
	{
		PlayerPrefs.SetInt("lastDeck", Main._deck);
		PlayerPrefs.SetInt("lastStg", Main._noStg);
		PlayerPrefs.Save();
	}
	public static void LoadSceneBattle()
	{
		// If the saved deck has no members, the first deck with any member is used. If none has a
		// member, the saved index stays.
		Main._deck = PlayerPrefs.GetInt("lastDeck", 0);
		if( GetSuuOfDeck(Main._deck) <= 0 ) {
			for( int i=0 ; i<decks.Length ; ++i ) {
				if( GetSuuOfDeck(i) > 0 ) {
					Main._deck = i;
					break;
				}
			}
		}
	}
	public static void ClearSceneBattle()
	{
		Main._deck = 0;
		SaveSceneBattle();
	}

	//------------

	public static int GetPrize(int first, int win)
	{
		// The prize shrinks with each win: first / (win + 1). For example, 100 with 3 wins gives
		// 25; integer division drops the fraction.
		return first / (win + 1);
	}
	public static int GetDbgPrize(int area, int noStg)
	{
		return GetPrize(100, areas[area][noStg].suuWin);
	}
	public static int GetBtlLv(int area, int noStg)
	{
		// Level is wins + 1, capped at SUU_LV_STG: 0 wins gives 1 and 5 wins gives 4.
		int suu = areas[area][noStg].suuWin + 1;
		return Mathf.Min(suu, SUU_LV_STG);
	}

	public static bool NeedSendSurv()
	{
		// True if any flag from flgs[2] to flgs[1 + IDS_LB_SURV.Length] is set.
		for( int i=0 ; i<Data.IDS_LB_SURV.Length ; ++i ) {
			if( flgs[2+i] )		return true;
		}
		return false;
	}

	public static bool AriNewArea()
	{
		// True when an active area's first stage has no win yet. Areas past the end of activeAreas
		// are not checked.
		int suuArea = Data.AREA_NM.Length;
		for( int ix=0 ; ix<suuArea ; ++ix ) {
			if( ix >= activeAreas.Length )			break;
			if( !activeAreas[ix] )					continue;
			if( areas[ix][0].suuWin == 0 )			return true;
		}
		return false;
	}

	//----------------

	public static void Init()
	{
		// Builds a new game only while svVer is 0. Array sizes come from Data (kinds, areas,
		// stages per area, quests) and MAX_STOCK, and BinLoad later fills these arrays.
		if( svVer > 0 ) return;
		svVer = SV_VER;
		timeStart = Util.GetNowTime();
		playerName = GetRandomName();
		playerPswd = Util.MakePswd(LEN_PSWD_ONLY);
		capital = FIRST_CAPITAL;
		suuStock = FIRST_STOCK;
		suuStockCanAdd = 0;
		suuStockAdded = 0;
		rekiChrs = new RekiChara[Data.getSuuChr()];
		for( int i=0 ; i<rekiChrs.Length ; ++i ) {
			rekiChrs[i] = new RekiChara(0);
		}
		pals = new Chara[MAX_STOCK];
		for( int i=0 ; i<FIRST_CHRS.Length ; ++i ) {
			int c = FIRST_CHRS[i];
			rekiChrs[c].asrt = 1;
			pals[i] = new Chara();
			pals[i].Init(c, 1, 0, -1, -1, 0);
			IncSuuReki(c, 0);
		}
		itms = new int[30];
		for( int i=0 ; i<itms.Length ; ++i ) {
			itms[i] = -1;
		}
		vals = new int[10];
		flgs = new bool[MAX_SUU_FLG];
		decks = new int[1][];
		InitDeck(0);
		// Puts pal 0 in the fifth slot of the first deck only when a starting member exists.
		if( pals[0] != null )       decks[0][4] = 0;
		int suuArea = Data.GetSuuArea();
		activeAreas = new bool[suuArea];
		areas = new Area[suuArea][];
		for( int ia=0 ; ia<suuArea ; ++ia ) {
			activeAreas[ia] = false;
			areas[ia] = new Area[Data.GetSuuStg(ia)];
		}
		activeAreas[0] = true;
		survArea = -1;
		survNow = 0;
		survItm = 0;
		survs = new int[suuArea];
		survSumis = new int[suuArea];
		areaWaits = new int[suuArea];
		quests = new List<Quest>();
		qno = -1;
		qround = 0;
		// BinLoad restores this value when a loaded vals[0] is 0 or less.
		vals[0] = FIRST_STOCK;
		InitQuests();
		for( int i=0 ; i<FIRST_ZKNS.Length ; ++i ) {
			int c = FIRST_ZKNS[i];
			rekiChrs[c].asrt=1;
		}
	}
	static string GetRandomName()
	{
		string ret = string.Empty;
		// Random.Range's upper bound is exclusive, so names have 3 to 6 capitals. The first letter
		// is drawn from A to X and the later ones from A to Y.
		int len = UnityEngine.Random.Range(3, 7);
		const string act = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		int suu = act.Length - 2;
		for( int i=0 ; i<len ; ++i ) {
			ret = ret + act.Substring(UnityEngine.Random.Range(0, suu), 1);
			if( i == 0 ) suu ++;
		}
		return ret;
	}

	public static bool KanouKenkyuu(int kind, bool isTrue=false)
	{
		// True if some recipe i for kind can be met. Its first part, _kenkyuu0[i], needs a nonzero
		// record. The second part, _kenkyuu1[i], is a kind (needs a nonzero record), -1 (any), an
		// item id at or below -1000 (must be obtained), or else a keitou code matched by another
		// recorded kind listing it in Keis. With isTrue the parts must also be in hand: a
		// max-level copy of each kind, two when both parts are the same kind, or a positive item
		// count.
		Data.ChrInf ci = Data.getChrInf(kind);
		if( ci._kenkyuu0 == null ) return false;
		int suu = ci._kenkyuu0.Length;
		for( int i=0 ; i<suu ; ++i ) {
			int moto = ci._kenkyuu0[i];
			if( GetRekiChr(moto).asrt == 0 )	continue;
			if( isTrue ) {
				if( GetChrMax(moto) == null )	continue;
			}
			int mtoSave = moto;
			moto = ci._kenkyuu1[i];
			if( moto >= 0 ) {
				if( GetRekiChr(moto).asrt == 0 )	continue;
				if( isTrue ) {
					if( GetChrMax(moto, (moto==mtoSave)?2:1) == null )	continue;
				}
				return true;
			}
			if( moto == -1 ) return true;
			if( moto <= -1000 ) {
				if( isTrue ) {
					if( SuuItm(moto) <= 0 )	continue;
				}
				if( SumiItm(moto) )	return true;
				continue;
			}
			int suuChr = Data.getSuuChr();
			for( int ixChr=0 ; ixChr<suuChr ; ++ixChr ) {
				Data.ChrInf inf = Data.getChrInf0(ixChr);
				if( inf.ixPal == kind )				continue;
				if( GetRekiChr(inf.ixPal).asrt == 0 )	continue;
				if( isTrue ) {
					if( GetChrMax(inf.ixPal, (inf.ixPal==mtoSave)?2:1) == null )	continue;
				}
				int cnt = inf.Keis.Length;
				for( int j=0 ; j<cnt ; ++j ) {
					if( inf.Keis[j] == moto )	return true;
				}
			}
		}
		return false;
	}

	public static bool IsMaybeKenkyuu(Data.ChrInf inf, Data.KEITOU kei, bool isTrue)
	{
		// Qualifies when srt is nonzero, the keitou matches unless kei is all, the kind has no
		// record yet, its keitou's item is obtained, and KanouKenkyuu holds.
		if( inf.srt == 0 )						return false;//not monster
		if( kei != Data.KEITOU.all
			&& kei != inf.Keitou )				return false;
		if( GetRekiChr(inf.ixPal).asrt != 0 )	return false;
		if( !SumiItm(Data.KEITOU_ITM[(int)inf.Keitou]) )	return false;
		if( !KanouKenkyuu(inf.ixPal, isTrue) )				return false;
		return true;
	}

	public static bool AriKenkyuu(Data.KEITOU kei)
	{
		int suu = Data.getSuuChr();
		for( int i=0 ; i<suu ; ++i ) {
			Data.ChrInf inf = Data.getChrInf0(i);
			if( IsMaybeKenkyuu(inf, kei, true) )	return true;
		}
		return false;
	}

	////////////////////////
	///
	public static int[] Kenkyuus {
		get { return _kenkyuus; }
	}
	private static int[] _kenkyuus;

	public static bool YuusenKenkyuu(int kind)
	{
		// Scores each pair of a first part and a second-part candidate from _moto1s, keeping the
		// best pair as {i0, j} in _kenkyuus; on a tie the earlier pair stays. Each part scores at
		// most 10, so the total reaches 20 (the value of MAX_SUU_FLG) only when both parts are
		// fully in hand, and it then returns true at once.
		int lvMaxSv = 0;
		_kenkyuus = new int[2];
		Data.ChrInf inf = Data.getChrInf(kind);
		if( inf._kenkyuu0 == null ) return false;
		int suuMoto0 = inf._kenkyuu0.Length;
		for( int i0=0 ; i0<suuMoto0 ; ++i0 ) {
			int moto0 = inf._kenkyuu0[i0];
			int motoLv0 = GetMotoLv(kind, moto0, -1);
			int suu = inf._moto1s[i0].Length;
			for( int j=0 ; j<suu ; ++j ) {
				int moto1 = inf._moto1s[i0][j];
				int motoLv1 = GetMotoLv(kind, moto1, moto0);
				int motoLv = motoLv0 + motoLv1;
				if( motoLv > lvMaxSv ) {
					lvMaxSv = motoLv;
					_kenkyuus[0] = i0;
					_kenkyuus[1] = j;
				}
				if( motoLv == MAX_SUU_FLG )	return true;
			}
		}
		return false;
	}

	static int GetMotoLvUnit(int aite, int moto=-1)
	{
		// Score for one kind: 3 unless its record asrt is 1. With asrt 1 it is 4 if none is owned,
		// 5 if one is owned below LV_MAX, and 10 if one is at LV_MAX. When aite equals moto,
		// LvMax2 skips one max-level copy, so two copies are needed for 10.
		int lvMaxSv = 3;
		if( GetRekiChr(aite).asrt == 1 ) {
			lvMaxSv = 4;//発見
			int lvMaxAt;
			if( aite == moto )
				lvMaxAt = LvMax2(aite);
			else
				lvMaxAt = LvMax(aite);
            if( lvMaxAt == Chara.LV_MAX )	lvMaxSv = 10;
			else if( lvMaxAt > 0 )	lvMaxSv = 5;
		}
		return lvMaxSv;
	}

	private static int GetMotoLv(int kind, int aite, int moto=-1)
	{
		// Score by part code. A kind goes through GetMotoLvUnit and -1 scores 10. An item scores 3
		// when never obtained, 4 with a count of 0 and 10 when held. A keitou code takes the best
		// unit score among other recorded kinds listing it, or 0 when there is none.
		int lvMax = 0;
		if( aite >= 0 ) {//aite is chr
			lvMax = GetMotoLvUnit(aite, moto);
		}
		else if( aite == -1 ) {//any
			lvMax = 10;
		}
		else if( aite <= (-1000) ) {//itm
			lvMax = 3;
			int suu = SuuItm(aite);
			if( suu == 0 )	lvMax = 4;
			else if( suu > 0 ) lvMax = 10;
		}
		else {//Keitou
			int suu = Data.getSuuChr();
			for( int ixAite=0 ; ixAite<suu ; ++ixAite ) {
				Data.ChrInf x = Data.getChrInf0(ixAite);
				if( x.ixPal == kind )	continue;
				if( GetRekiChr(x.ixPal).asrt == 0 )	continue;
				int cnt = x.Keis.Length;
				for( int j=0 ; j<cnt ; ++j ) {
					if( x.Keis[j] == aite ) {
						int lvMaxTmp = GetMotoLvUnit(x.ixPal, moto);
						if( lvMaxTmp > lvMax )	lvMax = lvMaxTmp;
					}
				}
			}
		}
		return lvMax;
	}

	public static bool HasChr(int kind, int suu=1)
	{
		// True once suu copies of kind are found in pals; a suu of 0 or less is met by the first
		// copy.
		int cnt = pals.Length;
		for( int i=0 ; i<cnt ; ++i ) {
			Chara ch = pals[i];
			if( ch == null )		continue;
			if( ch.kind != kind )	continue;
			--suu;
			if( suu > 0 )			continue;
			return true;
		}
		return false;
	}
	//レベルなし含めて
	public static int LvMax(int kind)
	{
		int lvMax = 0;
		int cnt = pals.Length;
		for( int i=0 ; i<cnt ; ++i ) {
			Chara ch = pals[i];
			if( ch == null )		continue;
			if( ch.kind != kind )	continue;
			if( ch.lv > lvMax )		lvMax = ch.lv;
		}
		return lvMax;
	}
	private static int LvMax2(int kind)
	{
		// Like LvMax, but passes over the first copy at LV_MAX, so a result of LV_MAX means at
		// least two such copies.
		int lvMax = 0;
		bool already4 = false;
		int cnt = pals.Length;
		for( int i=0 ; i<cnt ; ++i ) {
			Chara ch = pals[i];
			if( ch == null )		continue;
			if( ch.kind != kind )	continue;
			if( ch.lv == Chara.LV_MAX && !already4 ) {
				already4 = true;
				continue;
			}
			if( ch.lv > lvMax )		lvMax = ch.lv;
		}
		return lvMax;
	}

	public static Chara GetChrMax(int kind, int suu=1)
	{
		// Returns the suu-th copy of kind that is at LV_MAX, or null when there are fewer.
		int cnt = pals.Length;
		for( int i=0 ; i<cnt ; ++i ) {
			Chara ch = pals[i];
			if( ch == null )		continue;
			if( ch.kind != kind )	continue;
            if( ch.lv != Chara.LV_MAX )		continue;
			--suu;
			if( suu > 0 )			continue;
			return ch;
		}
		return null;
	}

	public static int SuuKeitou(Data.KEITOU kei)
	{
		// Counts kinds with nonzero srt, matching kei unless kei is all, that have a nonzero
		// record.
		int ret = 0;
		int suu = Data.getSuuChr();
		for( int i=0 ; i<suu ; ++i ) {
			Data.ChrInf inf = Data.getChrInf0(i);
			if( inf.srt == 0 )	continue;
			if( kei!=Data.KEITOU.all && inf.Keitou!=kei )	continue;
			if( GetRekiChr(inf.ixPal).asrt == 0 )	continue;
			++ret;
		}
		return ret;
	}

	public static int GetSuuChr()
	{
		int ret = 0;
		int cnt = pals.Length;
		for( int i=0 ; i<cnt ; ++i ) {
			Chara pa = pals[i];
			if( pa == null )		continue;
			++ret;
		}
		return ret;
	}

	public static void InitHps()
	{
		int cnt = pals.Length;
		for( int i=0 ; i<cnt ; ++i ) {
			Chara pa = pals[i];
			if( pa == null )	continue;
			pa.InitHp();
			pa.InitCp();
		}
	}

	/////////////

	public static int GetSuuOfDeck(int no)
	{
		// Counts slots holding a pal index from 0 to MAX_STOCK - 1; empty 255 slots are not
		// counted.
		int ret = 0;
		for( int i=0 ; i<decks[no].Length ; ++i ) {
			if( decks[no][i]>=0 && decks[no][i]<MAX_STOCK )	++ret;
		}
		return ret;
	}
	public static bool AriDeckIn()
	{
		for( int i1=0 ; i1<decks.Length ; ++i1 ) {
			for( int i2=0 ; i2<decks[i1].Length ; ++i2 ) {
				if( decks[i1][i2]>=0 && decks[i1][i2]<MAX_STOCK )
					return true;
			}
		}
		return false;
	}
	public static void DeckOn(int no, int ixPal)
	{
		// Fills the first empty (255) slot and leaves a full deck unchanged. It does not look for
		// ixPal already being present.
		for( int i=0 ; i<decks[no].Length ; ++i ) {
			if( decks[no][i] == 255 ) {
				decks[no][i] = ixPal;
				break;
			}
		}
	}
	public static void DeckOff(int no, int ixPal)
	{
		// Clears only the first slot holding ixPal.
		for( int i=0 ; i<decks[no].Length ; ++i ) {
			if( decks[no][i] == ixPal ) {
				decks[no][i] = 255;
				break;
			}
		}
	}
	public static void DeckOff(int ixPal)
	{
		for( int i=0 ; i<decks.Length ; ++i ) {
			DeckOff(i, ixPal);
		}
	}
	private static void InitDeck(int no)
	{
		decks[no] = new int[9];
		for( int i=0 ; i<decks[no].Length ; ++i ) {
			decks[no][i] = 255;
		}
	}
	public static int IncDeck()
	{
		// Copies every deck into an array one longer, adds an empty 9-slot deck at the end and
		// returns the new count.
		int[][] newdecks = new int[decks.Length + 1][];
		for( int i1=0 ; i1<decks.Length ; ++i1 ) {
			newdecks[i1] = new int[decks[i1].Length];
			for( int i2=0 ; i2<newdecks[i1].Length ; ++i2 ) {
				newdecks[i1][i2] = decks[i1][i2];
			}
		}
		decks = newdecks;
		InitDeck(newdecks.Length - 1);
		return decks.Length;
	}
	//base fixed
	public static int IxItm(int itm)
	{
		// Item ids count down from -1000 and map to indices counting up: -1000 gives 0 and -1007
		// gives 7. KeiItm maps a kind the same way, so 3 gives -1003.
		int ret = -(itm - -1000);
		return ret;
	}
	public static int KeiItm(int kind)
	{
		int ret = -1000 - kind;
		return ret;
	}

	public static int SuuItm(int itm)
	{
		return SuuItm0(IxItm(itm));
	}
	public static int SuuItm0(int ix)
	{
		return itms[ix];
	}
	public static bool SumiItm(int itm)
	{
		// An item counts as obtained when its count is 0 or more; -1 means never obtained.
		return SuuItm(itm) >= 0;
	}
	public static bool SumiItm0(int ix)
	{
		return SuuItm0(ix) >= 0;
	}

	/// <summary>
	/// A never-obtained item starts from 0, so the first increment gives 1. Returns false once the
	/// count reaches MAX_SUU_ITM.
	/// </summary>
	public static bool IncItm(int ix)
	{
		int suu = itms[ix];
		if( suu >= Data.MAX_SUU_ITM )	return false;
		if( suu < 0 )	suu = 0;
		++suu;
		itms[ix] = suu;
		return true;
	}
	public static void DecItm(int ix)
	{
		int suu = itms[ix];
		--suu;
		itms[ix] = suu;
	}
	public static bool AddItm(int ix, int val)
	{
		// Treats a never-obtained item as 0, adds val, caps the result at MAX_SUU_ITM and always
		// returns true.
		int suu = itms[ix];
		if( suu < 0 )	suu = 0;
		suu += val;
		if( suu > Data.MAX_SUU_ITM )	suu = Data.MAX_SUU_ITM;
		itms[ix] = suu;
		return true;
	}

	////////////
	private static int[][] _suuStgClr;

	public static int SuuStgClr(int area)
	{
		return _suuStgClr[area][0];
	}
	public static int SuuStgClr(int area, int lv)
	{
		return _suuStgClr[area][lv];
	}


	public static void MakeSuuStgClr()
	{
		// Slots 1 to 4 of each area count stages won at least that many times, and slot 0 sums
		// each stage's wins capped at 4. For example, stages with 0, 2 and 5 wins give [1]=2,
		// [2]=2, [3]=1, [4]=1 and [0]=0+2+4=6.
		int suu = Data.AREA_NM.Length;
		_suuStgClr = new int[suu][];
		for( int ixArea = 0 ; ixArea < suu ; ++ixArea ) {
			_suuStgClr[ixArea] = new int[SUU_LV_STG + 1];
			int suuStg = Data.GetSuuStg(ixArea);
			for( int noStg = 0 ; noStg < suuStg ; ++noStg ) {
				Area ar = areas[ixArea][noStg];
				for( int lv = 1 ; lv <= SUU_LV_STG ; ++lv ) {
					_suuStgClr[ixArea][lv] += ( ar.suuWin >= lv ? 1 : 0 );
				}
				_suuStgClr[ixArea][0] += ( ar.suuWin > SUU_LV_STG ? SUU_LV_STG : ar.suuWin );
			}
		}
	}

	///////////////////////////

	public static void ClearQuest()
	{
		// Drops the current quest and every quest, then InitQuests adds back a fresh local quest
		// for each id.
		qno = -1;
		qround = 0;
		quests.Clear();
		InitQuests();
	}
	private static int QuestIx(bool isNet, int qid)
	{
		// Linear search by id and isNet; returns -1 when there is no match.
		int ix = 0;
		foreach( Quest q in quests ) {
			if( q.id==qid && q.isNet==isNet )	return ix;
            ++ix;
		}
		return -1;
	}
	private static bool InitQuest(bool isNet, int qid)
	{
		int ix = QuestIx(isNet, qid);
		if( ix < 0 ) {
			return false;
		}
		Quest q = quests[ix];
		quests[ix] = InitQuest(q);
		return true;
	}
	public static Quest InitQuest(Quest q)
	{
		q.sts = QSTS.rest;
		q.suuHassei = 0;
		q.suu = 0;
		q.suuClr = 0;
		return q;
	}
	private static void InitQuests()
	{
		// Adds a local quest for each id below Data.SuuQuest() that is missing. A new Quest
		// already has sts rest, the enum's first value, and zero counts.
		int suu = Data.SuuQuest();
		for( int qid=0 ; qid<suu ; ++qid ) {
			if( QuestIx(false, qid) >= 0 )		continue;
			Quest q = new Quest();
			q.id = qid;
			q.isNet = false;//NoNet
			InitQuest(q);//GetQuest
			quests.Add(q);
		}
	}
	public static bool StsQuestRest(int no)
	{
		return quests[no].sts == QSTS.rest;
	}
	public static bool StsQuestOk(int no)
	{
		return quests[no].sts == QSTS.start;
	}
	public static bool AriQuest()
	{
		foreach( Quest q in quests ) {
			if( q.sts==QSTS.start || q.sts==QSTS.win )	return true;
		}
		return false;
	}
	public static bool AriNewQuest()
	{
		foreach( Quest q in quests ) {
			if( q.sts==QSTS.start && q.suu==0 )	return true;
		}
		return false;
	}
	//ALL
	public static void HasseiQuest(int no)
	{
		// Starts quest no: sets the start status, stamps the current ticks and counts one more
		// occurrence.
		Quest q = quests[no];
		q.sts = QSTS.start;
		q.dt = DateTime.Now.Ticks;
		q.suuHassei++;
		quests[no] = q;
	}	
	//only CampQuest
	public static void ReplayQuest(int no)
	{
		HasseiQuest(no);
	}
	public static void LoseQuest(int no)
	{
		// Does nothing while a quest is being played (qno at 0 or more). Removing a quest shifts
		// the indices of the quests after it.
		if( qno >= 0 )	return;
		quests.RemoveAt(no);
	}	
	public static void WinQuest(int no)
	{
		// Marks the quest as won and counts a clear. If it is the quest being played, that quest
		// ends.
		Quest q = quests[no];
		q.sts = QSTS.win;
		q.suuClr++;
		quests[no] = q;
		if( no == qno )	EndQuest();
	}
	//BattleStart
	public static void PlayQuest(int no)
	{
		// Makes no the current quest from round 0 and counts one more play.
		qno = no;
		qround = 0;
		Quest q = quests[no];
		q.suu++;
		quests[no] = q;
	}
	//only WinQuest
	private static void EndQuest()
	{
		if( qno < 0 )	return;
		qno = -1;
		qround = 0;
	}
	public static Quest NowQuest()
	{
		// Valid only while qno is 0 or more.
		return quests[qno];
	}
	public static Data.QINF QuestInf(Quest q)
	{
		return Data.GetQuest(q.id);
	}
	public static Data.QINF NowQuestInf()
	{
		return QuestInf(NowQuest());
	}
	public static Data.QROUND NowQuestRound()
	{
		return Data.GetQround(NowQuestInf().id, qround);
	}

	//-----------

	public static void ClearNewSgs()
	{
		_sgs = null;
	}

	/// <summary>
	/// One flag per sg index, rebuilt by MakeSgs; null until the first build and again after
	/// ClearNewSgs.
	/// </summary>
	static bool[] _sgs;

	private static void MakeSgs()
	{
		// Rebuilds the flags from stage clears, survival values and records. Keitou flags start
		// true, and any kind of that keitou that falls short clears them. When an earlier set
		// exists, each index newly set since then, and not yet listed, is appended to the comma
		// list under "newSgs". The first build after start or after ClearNewSgs records none.
		bool[] sgsOld = null;
		if( _sgs != null ) {
			sgsOld = new bool[_sgs.Length];
			_sgs.CopyTo(sgsOld, 0);
		}
		_sgs = new bool[Data.SUU_SG];
		int ix;

		//s0-xx win
		bool bwAll = true;
		ix = 0;
		int suuArea = Data.AREA_NM.Length;
		for( int ia=0 ; ia<suuArea ; ++ia ) {
			int suuStg = Data.GetSuuStg(ia);
			// One flag per level, set when every stage of the area is cleared at that level. bwAll
			// stays true only if all these flags are set.
			for( int suu=1 ; suu<=SUU_LV_STG ; ++suu ) {
				_sgs[ix] = ( SuuStgClr(ia, suu) == suuStg );
				if( _sgs[ix] == false )		bwAll = false;
				++ix;
			}
			int ixAreaSg;
			// Areas whose AREA2KEI is -1 use the SG_SURV_ALL block; the others use a block at
			// SG_FROM_SURV offset by (ia - 1) × DANKAI_USE_WIN. Each flag is set when survs[ia]
			// reaches the USES value for its tier.
			if( Data.AREA2KEI[ia] == -1 )	ixAreaSg = Data.SG_SURV_ALL;
			else							ixAreaSg = Data.SG_FROM_SURV + ((ia-1) * Data.DANKAI_USE_WIN);
			for( int ius=0 ; ius<Data.DANKAI_USE_WIN ; ++ius ) {
				ix = ixAreaSg + ius;
				_sgs[ix] = ( survs[ia] >= Data.USES[ius] );
			}
		}
		if( bwAll ) {
			_sgs[Data.SG_BTL_ALL] = true;
		}
		//s100-xx keitou
		for( int iKei=0 ; iKei<Data.KEITOU_NAME.Length ; ++iKei ) {
			_sgs[Data.SG_FROM_COMP+iKei] = true;
			for( int iSt=0 ; iSt<Data.DANKAI_USE_WIN ; ++iSt ) {
				ix = Data.SG_FROM_USE + (iKei * Data.DANKAI_USE_WIN) + iSt;//TRY
				_sgs[ix] = true;
				ix = Data.SG_FROM_WIN + (iKei * Data.DANKAI_USE_WIN) + iSt;//WIN
				_sgs[ix] = true;
			}
		}
		bool zkAll = true;
		int suuChr = Data.getSuuChr();
		for( int ixChr=0 ; ixChr<suuChr ; ++ixChr ) {
			RekiChara rc = GetRekiChr(ixChr);
			Data.ChrInf cinf = Data.getChrInf(ixChr);
			if( cinf.srt == 0 )		continue;//ロックフォルダ
			ix = Data.SG_FROM_COMP + (int)cinf.Keitou;
			if( SumiSg(ix) && rc.asrt==0 ) {
				_sgs[ix] = false;
				zkAll = false;
			}
			// A tier stays set only if every kind of the keitou has counter 1 (TRY flags) or
			// counter 2 (WIN flags) at or above that tier's USES value.
			for( int suuUse=0 ; suuUse<Data.DANKAI_USE_WIN ; ++suuUse ) {
				ix = Data.SG_FROM_USE + ((int)cinf.Keitou) * Data.DANKAI_USE_WIN + suuUse;
				if( SumiSg(ix) && rc.suus[1]<Data.USES[suuUse] )	_sgs[ix] = false;
				ix = Data.SG_FROM_WIN + ((int)cinf.Keitou) * Data.DANKAI_USE_WIN + suuUse;
				if( SumiSg(ix) && rc.suus[2]<Data.USES[suuUse] )	_sgs[ix] = false;
			}
		}
		_sgs[Data.SG_COMP_ALL] = zkAll;

		//--------
		if( sgsOld != null ) {
			string strNewSgs = GetStrNewSgs();
			int[] newSgs = GetNewSgs(strNewSgs);
			for( int iSg=0 ; iSg<Data.SUU_SG ; ++iSg ) {
				bool already = false;
				for( int i=0 ; i<newSgs.Length ; ++i ) {
					if( newSgs[i] == iSg ) { already = true; break; }
				}
				if( already )			continue;
				if( SumiSg(iSg) ) {
					// An index beyond the end of the old array counts as previously unset.
					if( sgsOld.Length<=iSg || sgsOld[iSg]==false ) {
						if( strNewSgs.Length > 0 )		{ strNewSgs += ","; }
						strNewSgs += iSg;
					}
				}
			}
			SetStrNewSgs(strNewSgs);
		}
	}

	public static bool SumiSg(int sg)
	{
		return _sgs[sg];
	}
	public static int SuuSumiSg()
	{
		int ret = 0;
		for( int i=0 ; i<_sgs.Length ; ++i ) {
			if( SumiSg(i) )	++ret;
		}
		return ret;
	}
	////
	public static int[] GetNewSgs(string strSgs)
	{
		// Parses a comma list of indices. An empty string gives an empty array, and a non-numeric
		// entry makes int.Parse throw.
		if( strSgs.Length <= 0 ) return new int[0];
		string[] sgsStr = strSgs.Split(',');
		int[] sgsRet = new int[sgsStr.Length];
        for( int i=0 ; i<sgsRet.Length ; ++i ) {
			sgsRet[i] = int.Parse(sgsStr[i]);
        }
		return sgsRet;
	}
	public static int[] GetNewSgs()
	{
		return GetNewSgs(GetStrNewSgs());
	}
	public static void SetNewSgs(int[] sgs)
	{
		string val = Util.JoinInts(sgs);
		SetStrNewSgs(val);
	}
	private static string GetStrNewSgs()
	{
		return PlayerPrefs.GetString("newSgs", string.Empty);
	}
	private static void SetStrNewSgs(string strSgs)
	{
		PlayerPrefs.SetString("newSgs", strSgs);
	}

}
