/*
 * Runs one battle scene as a state machine driven by the frame loop. Each frame, Update reads
 * _mode and moves through three stages: placing units (ready to readyEnd), taking turns and acting
 * (turn to act_result), and showing results (endWin to endWait). While _cntWait or _tmWait0 is
 * positive, Update skips the mode logic. Cell clicks arrive through SelMas, which records the cell
 * and jumps to the mode that a StartSel* helper queued in _turnNext. The board is a jagged 6x3
 * array of cells: allies start in columns 3–5 and enemies in 0–2, and updateHani recomputes each
 * side's occupied front after every move or defeat. Turn order comes from each unit's zanTime,
 * which GetNextChr counts down, and battle text is queued and typed into a fixed seven-row window
 * by a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// バトルメイン
/// </summary>
public class Main : Manager, IChangeMenuTgl
{

	// ---------------------------------------------------

	/// <summary>モード</summary>
	private enum MODE
	{
		/// <summary>
		/// Comparisons such as _mode &gt; MODE.readyEnd and _mode &gt;= MODE.turn depend on this
		/// declaration order, with all placement modes before readyEnd and all battle modes after
		/// it, so a new value must be inserted where those comparisons still hold.
		/// </summary>
		load, ready, ready1, ready2, ready3, ready4, readyEnd, turn, turn_phase, turn_wait, turn_wait2, turn_waitAtk, turn_waitAtk2,
		act, act_result, endWin, endLose, end, endWait, endSurv, endQuest, neutral
	}

	/// <summary>自動操作時の行動種別</summary>
	private enum Act
	{
		/// <summary>
		/// The value in kindAct picks the branch in MODE.act and MODE.act_result; AutoAct starts
		/// from pass and upgrades to atk or move only when a candidate is found.
		/// </summary>
		atk, move, pass
	}

	/// <summary>エフェクトアニメの設定値</summary>
	private struct ParamAnimEffect
	{
		/// <summary>
		/// Handed as the single argument to coroutines that are started by name, so position and
		/// timing travel together in one boxed value.
		/// </summary>
		public float x;
		public float y;
		public float delay;
		public float time;
		/// <summary>
		/// Null for the attack effect, whose coroutine creates its effect through Effect.AddAtk
		/// rather than from a pool given here.
		/// </summary>
		public TokenMgr<Effect> effect;
		public ParamAnimEffect(float x, float y, float delay, float time, TokenMgr<Effect> effect = null)
		{
			this.x = x; this.y = y; this.delay = delay; this.time = time; this.effect = effect;
		}
	}

	// ---------------------------------------------------

	public static Main _instance;							//!< インスタンスへの参照
	/// <summary>
	/// These statics outlive a scene reload, so Restart and the next/replay buttons continue with
	/// whatever _area and _noStg hold at that moment. _noStg -2 selects survival, -3 selects quest,
	/// and any other value is a stage index within _area.
	/// </summary>
	public static int _area;								//!< エリアNo.
	public static int _noStg;								//!< ステージNo.
	public static int _deck;								//!< 選択デッキ
	public static int _lv;									//!< EASY選択Lv

	/// <summary>マイチーム/エネミー数量</summary>
	private const int MAX_SUU_MEMBER = 10;

	/// <summary>
	/// The mode that SelMas switches to after the next cell click. SelMas resets it to neutral
	/// after using it, so later clicks only update _masSeled until a StartSel* helper queues
	/// another mode.
	/// </summary>
	private MODE _turnNext = MODE.neutral;
	private MODE _mode;

	/// <summary>
	/// A frame countdown and a seconds countdown. Update checks the frame count first and then the
	/// seconds, and returns early while either is positive. A new call to wait or waitTime
	/// overwrites the pending value rather than adding to it.
	/// </summary>
	private int _cntWait;									//!< 時間経過待ち
	private float _tmWait0;									//!< 時間経過待ち

	[SerializeField]
	private Image _imgBg;									//!< 背景

	[SerializeField]
	private Inf1 _infArea;									//!< エリア情報

	[SerializeField]
	private Inf1 _infTurn;									//!< ターン情報

	[SerializeField]
	private Inf1 _inf2;										//!< 情報2

	[SerializeField]
	private MenuTgl _menuTgl;								//!< デッキ切り替えトグル

	/// <summary>3Dカメラ</summary>
	[SerializeField]
	private Camera Camera3D;

	/// <summary>2Dカメラ</summary>
	[SerializeField]
	private Camera Camera2D;

	/// <summary>元画像1枚</summary>
	[SerializeField]
	private GameObject _baseGround;

	/// <summary>マス目</summary>
	private Mas[][] _mass;

	/// <summary>マスの切替画像List 0=Ena 1=MyTm 2=None</summary>
	[SerializeField]
	private Material[] _matMass;

	/// <summary>現行手</summary>
	[SerializeField]
	private GameObject _mark;

	/// <summary>攻撃時のマス:可変長</summary>
	private ArrayList _listAiteMass;

	/// <summary>マウスが指しているマス</summary>
	private Mas _masEnter;

	/// <summary>ドラッグ可能状態</summary>
	private bool _isDraggable;

	/// <summary>ドラッグ状態</summary>
	private bool _isDrag;

	/// <summary>ドラッグ後状態(ドラッグ終了)</summary>
	private bool _isDragTrue;

	/// <summary>ドラッグで動かそうとするマス</summary>
	private Mas _masDrag;

	/// <summary>モンスタードラッグ中</summary>
	private Monster _monsDrag;

	/// <summary>選択されたマス</summary>
	private Mas _masSeled;
	
	/// <summary>ゴミ箱</summary>
	[SerializeField]
	private Gomi _gomi;
	
	/// <summary>捨てたユニット</summary>
	ArrayList _restUnits;

	[SerializeField]
	private Canvas _canvas;

	/// <summary>ボタン:決定OK</summary>
	[SerializeField]
	private Button _btnCenter0;

	/// <summary>ボタン:決定NG</summary>
	[SerializeField]
	private Button _btnCenter1;
	
	/// <summary>ボタン:決定</summary>
	[SerializeField]
	private Button _btnCenter2;

	/// <summary>ボタン:戦闘開始</summary>
	[SerializeField]
	private Button _btnTop;

	/// <summary>ボタン:キャンセル</summary>
	[SerializeField]
	private Button _btnBottom;

	/// <summary>ボタン:回復アイテム(エレキサー)</summary>
	[SerializeField]
	private Button _btnItm;

	[SerializeField]
	private Toggle _tglAuto;

	[SerializeField]
	private GameObject _menu;

	/// <summary>
	/// Raised while selectable cells are being rebuilt or an alert is open; other components read
	/// it through BlockSelMas.
	/// </summary>
	private bool _blockSelMas = false;

	/// <summary>エリアNo.表示エリア:戦闘開始表示フレーム</summary>
	[SerializeField]
	private Text _txtWin0;

	/// <summary>エリアNo.表示エリア:Message</summary>
	[SerializeField]
	private Text _txtWin1;

	/// <summary>HPを表示する要素の元</summary>
	[SerializeField]
	private GameObject _baseMini;

	/// <summary>選択された手の情報表示</summary>
	[SerializeField]
	private StsBtl _sts0;

	/// <summary>コマンド(技、待機)</summary>
	[SerializeField]
	private Wazas _wazas;

	/// <summary>見方とエネミー双方のキャラ データ2次元配列</summary>
	private Chara[][] chrs;

	private int _lvNow;										//!< 敵のレベル
	/// <summary>
	/// The cell where the current drag began. Ready4 compares it with _masSeled to detect a drop
	/// back on the same cell, and SelGomiDown removes the unit standing on it.
	/// </summary>
	private Mas _masSeled0; 								//!< 選択された升目(変えた手が相手でない場合)

	private bool isConfEnd = false;							//!< NG:Are you sure to abort the battle?

	private Chara chrNow;									//!< [面待ちの手の操作から]今選択された手

	/// <summary>
	/// Reset by every attack or move and incremented by every pass. With Auto on, MODE.turn ends
	/// the battle as a draw once this reaches the number of living units.
	/// </summary>
	private int _passTurn = 0;								//!< Auto時に手待ちなしの連続パス回数

	private int _suuTurn = 0;								//!< 経過ターン数

	/// <summary>
	/// Starts at MAX_SUU_TURN; a quest round replaces it with its own turn count. The value counts
	/// single unit actions, not rounds.
	/// </summary>
	private int _maxTurn;									//!< ターン限界数

	private bool _flgComplete = false;           			//!< エリアクリアしたことを表示するフラグ

	/// <summary>
	/// Set in EndReady to twice the highest speed plus one. It is the base given to InitZanTime and
	/// the starting minimum in GetNextChr.
	/// </summary>
	private int maxSpd = 0; 								//!< 素早さHIGH値

	/// <summary>
	/// Highest column holding an enabled enemy, or -1 when none is left. It marks the inner edge of
	/// the enemy side for movement, targeting and cell colouring.
	/// </summary>
	private int haniRight = 0;								//!< マス「エネミー」右端

	/// <summary>
	/// Lowest column holding an enabled ally, or 6 when none is left; it is the ally-side
	/// counterpart of haniRight.
	/// </summary>
	private int haniLeft;									//!< マス「見方」左端

	private const int MAX_SUU_TURN = 100;					//!< 行動の回数上限(バトル終了となる)

	private int kindWaza;									//!< 行動：技の種類

	private Act kindAct;									//!< 行動：種類

	/// <summary>
	/// Filled either by SetAiteMass for a manual attack or by autoAttack for an automatic one.
	/// Unused tail entries hold (-1,-1), and the loops in MODE.act and act_result stop at the first
	/// negative x.
	/// </summary>
	private Vector2[] aiteMass;								//!< [攻撃技の時の]相手のマス:可変長:要素No.0～そのaiteMassの数-1の要素No.までの要素に有効値がある

	/// <summary>
	/// The move destination, written by autoMove or by MODE.turn_wait2 from the clicked cell, and
	/// consumed by the Act.move branch through moveChr.
	/// </summary>
	private int _autoToX = 0;								//!< 自動操作時の移動先X

	private int _autoToY = 0;								//!< 自動操作時の移動先Y

	#region --- Message ---
	/// <summary>ターン情報表示エリアの最大行数</summary>
	private const int MAX_ROW_COUNT = 7;					//!< 改行数上限

	/// <summary>メッセージ表示中か</summary>
	private bool isPrinting = false;						//!< メッセージ表示中か？

	/// <summary>ターン情報表示エリア</summary>
	Text subScreenGUIText;									//!< GUITextコンポーネント

	/// <summary>メッセージList</summary>
	List<string> messages = new List<string>();				//!< messages

	/// <summary>文字列の足し算回数</summary>
	private static int ADDITION_NUM = 100;					//!< ADDITION_NUM

	/// <summary>カーソル文字列</summary>
	private static string CURSOR_STR = "_";					//!< CURSOR_STR
	#endregion ---

	// ---------------------------------------------------

	/// <summary>
	/// モードNoを変えて状態遷移(モードNoを初期化する)
	/// </summary>
	/// <param name="mode">モードNo.</param>
	private void next(MODE mode)
	{
		// Only stores the mode; the new mode's work runs on a later Update once no wait is
		// pending.
		_mode = mode;
	}

	/// <summary>
	/// 一定時間のカウントダウン
	/// </summary>
	/// <param name="cnt">フレーム数(60フレーム≒1秒)</param>
	private void wait(int cnt)
	{
		// Update returns before any mode logic while this counter is positive, so the current step
		// is held for the returned number of frames.
		_cntWait = Save.GetWeightBtlInt(cnt);
	}

	/// <summary>
	/// 一定時間のカウントダウン, float型なので調整しやすい
	/// </summary>
	/// <param name="tm">タイム(1.0f≒1秒)</param>
	private void waitTime(float tm)
	{
		// Decremented by Time.deltaTime in Update, and only after the frame counter has reached
		// zero, so frame and time waits run one after the other.
		_tmWait0 = Save.GetWeightBtlFloat(tm);
	}

	/// <summary>
	/// 戦闘エリア情報を表示
	/// </summary>
	private void PaintArea()
	{
		_infArea.gameObject.SetActive(true);
		// Three header layouts are chosen by _noStg: survival shows the round number, quest shows
		// the quest number with round out of total rounds, and a stage shows stage out of stage
		// count plus the enemy level.
		if (_noStg == -2)
		{
			_infArea.View(Data.g("aranm", Data.AREA_NM[_area]), Data.g("svlrnd", (Save.survNow + 1) + ""));
		}
		else if (_noStg == -3)
		{
			var qi = Save.NowQuestInf();
			_infArea.View(Data.g("qstno", qi.no + ""), Data.g("stgper", (Save.qround + 1) + "", qi.suuRound + ""));
		}
		else
		{
			_infArea.View(Data.g("aranm", Data.AREA_NM[_area]), Data.g("stgperlv", (_noStg + 1) + "", Data.GetSuuStg(_area) + "", Chara.StrLv(_lvNow)));
		}
	}

	/// <summary>(サバイバル以外専用)ターンを表示</summary>
	private void PaintTurn()
	{
		// At zero turns, before the first action, the counter is hidden. Past 90% of the limit it
		// turns red: with a limit of 100, from turn 91 onward, since 91 > 90.0.
		if (_suuTurn == 0)
		{
			_infTurn.gameObject.SetActive(false);
			return;
		}
		_infTurn.gameObject.SetActive(true);
		_infTurn.View(Data.g("turn", _suuTurn + ""), "/ " + _maxTurn);
		_infTurn.SetColor(_suuTurn > _maxTurn * 0.9f ? Color.red : Color.white);
	}

	/// <summary>(クエスト専用)ターン制限を表示</summary>
	private void PaintTurnLimit()
	{
		// Called after PaintTurn in StartStage, so a quest starts by showing its limit. Once turns
		// begin, PaintTurn replaces this with the running count.
		_infTurn.gameObject.SetActive(true);
		_infTurn.View(Data.g("trnlmt"), _maxTurn + "");
		_infTurn.SetColor(Color.white);
	}

	/// <summary>
	/// Shows the current quest's party condition during placement. The three kinds are checked in
	/// order (cost, level, unique kind), and only the first one that applies is shown. The display
	/// turns red when the active-cell units break the condition.
	/// </summary>
	private void PaintInf2CpKei()
	{
		HideInf2();
		if (_noStg != -3) return;
		var inf = Save.NowQuestInf();
		if (inf.isJknCost())
		{
			int limit = inf.jkn;
			int cp = CpKei();
			_inf2.gameObject.SetActive(true);
			_inf2.View(Data.g("gkcp", cp + ""), "/ " + limit);
			_inf2.SetColor(cp > limit ? Color.red : Color.white);
		}
		else if (inf.isJknLv())
		{
			// The level cap is stored negated in jkn; for example, jkn -30 allows a combined level
			// of 30, matching CheckReadyJknLv.
			int limit = -inf.jkn;
			int lv = LvKei();
			_inf2.gameObject.SetActive(true);
			_inf2.View(Data.g("gklv", lv + ""), "/ " + limit);
			_inf2.SetColor(lv > limit ? Color.red : Color.white);
		}
		else if (inf.isJknOnly())
		{
			_inf2.gameObject.SetActive(true);
			_inf2.View(Data.g("jfkng"), string.Empty);
			_inf2.SetColor(JknOnly() ? Color.white : Color.red);
		}
	}

	private void HideInf2()
	{
		_inf2.gameObject.SetActive(false);
	}

	#region --- IChangeMenuTgl ---
	/// <summary>
	/// Order matters when switching decks. ClearReady drops any drag and highlights. DeckHanei then
	/// writes the current placement back to the old deck while _deck still points at it. ClearChrs
	/// and InitDeck replace the ally units, and StartReady re-enters MODE.ready. The elixir handler
	/// reuses this with the same index to redraw healed units.
	/// </summary>
	public void OnChgMenuTgl(int ix)
	{
		ClearReady();
		DeckHanei();
		ClearChrs(0);
		_deck = ix;
		InitDeck(false);
		updateHani();
		StartReady();
	}
	#endregion ---

	/// <summary>
	/// 3D to 2D
	/// </summary>
	private Vector3 GetGroundPos2D(Mas mas)
	{
		return GetGroundPos2D(mas.PosX, mas.PosY);
	}
	
    /// <summary>
    /// 3D to 2D
    /// </summary>
    private Vector3 GetGroundPos2D(int line, int row)
    {
        // Projects the cell's 3D position, moved 0.5 back in z, into 2D-camera space. Depth is
        // then set to 2 - row, giving row 0 z 2 and row 2 z 0, so units in different rows never
        // share a depth.
        var pos = (_mass[line][row]).transform.position;
        pos.z -= 0.5f;
        var ret = WorldTo2DPos(pos);
        ret.z = 2-row;
        return ret;
    }

	/// <summary>
	/// 3D to 2D 座標(as ワールド座標)の変換
	/// </summary>
	private Vector3 WorldTo2DPos(Vector3 worldPos)
	{
		// The two cameras share viewport space (0 to 1 across the view), which is what lets a
		// point seen by one be placed under the other.
		var pos3d = Camera3D.WorldToViewportPoint(worldPos);
		return Camera2D.ViewportToWorldPoint(pos3d);
	}

	/// <summary>
	/// マス追加
	/// </summary>
	/// <returns> _GROUNDをベースに作ったマス</returns>
	/// <param name="x">位置X</param>
	/// <param name="y">位置Y</param>
	private GameObject AddMas(float x, float y)
	{
		var ground = Instantiate(_baseGround);
		var pos = new Vector3(x, y, _baseGround.transform.position.z);
		ground.transform.position = pos;
		ground.SetActive(true);
		return ground;
	}
	
	/// <summary>
	/// 現行手の表示
	/// </summary>
	/// <param name="chr">見方かエネミーのキャラ</param>
	private void ViewMark(Chara chr)
	{
		// Copies only x and y from the cell, so the marker keeps its own depth.
		Mas mas = _mass[chr.masX][chr.masY];
		var pos = _mark.transform.position;
		pos.x = mas.transform.position.x;
		pos.y = mas.transform.position.y;
		_mark.transform.position = pos;
		_mark.SetActive(true);
	}

	/// <summary>
	/// 現行手を非表示
	/// </summary>
	private void HideMark()
	{
		_mark.SetActive(false);
	}
	
	/// <summary>
	/// 指定グループのキャラがいるマスをクリック可能にする
	/// </summary>
	/// <param name="type">0:見方 1:エネミー</param>
	/// <param name="turnNext">マス選択後の遷移先のモード</param>
	private void StartSelMas(int type, MODE turnNext)
	{
		// type indexes chrs directly (0 allies, 1 enemies). Every enabled unit's cell becomes
		// clickable, and the queued mode fires on the first click.
		_blockSelMas = true;
		int ixs = type;
		for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
				Chara chr = chrs[ixs][i];
				if(chr == null) continue;
				if (!chr.isEnabled())  continue;
				Mas mas = _mass[chr.masX][chr.masY];
				mas.StartSel();
			}
		this._turnNext = turnNext;
		_blockSelMas = false;
	}

	/// <summary>
	/// 設定された範囲内のマスをクリックすることが可能になる
	/// </summary>
	/// <param name="type">0:「見方のエリア 1:「エネミーのエリア 2:「見方の防衛エリア 3:「エネミーの防衛エリア</param>
	/// <param name="turnNext">マス選択後の遷移先のモード</param>
	private void StartSelArea(int type, MODE turnNext)
	{
		_blockSelMas = true;
		int masXfrom, masXto;
		// The upper column bound is exclusive; for example, type 2 covers columns 3, 4 and 5 on
		// all three rows, and any unlisted type falls to columns 0–2.
		switch (type)
		{
			case 0:
				masXfrom = haniLeft;
				masXto = _mass.Length;
				break;
			case 1:
				masXfrom = 0;
				masXto = haniRight;
				break;
			case 2:
				masXfrom = 3;
				masXto = _mass.Length;
				break;
			default:
			case 3:
				masXfrom = 0;
				masXto = 3;
				break;
		}
		for (int i = masXfrom; i < masXto; i++)
		{
			for (int j = 0; j < _mass[i].Length; j++)
			{
				Mas mas = _mass[i][j];
				mas.StartSel();
			}
		}
		this._turnNext = turnNext;
		_blockSelMas = false;
	}

	/// <summary>
	/// 空いてる升目を、攻撃開始に関係なくクリック可能になる
	/// </summary>
	/// <param name="chr">動かすキャラ</param>
	private void StartSelMasMove(Chara chr, MODE turnNext)
	{
		_blockSelMas = true;
        // Checks the columns one to the left and one to the right, each only if isHaniPal places
        // it on the unit's own side, plus the unit's own column below. Only cells without an
        // enabled unit become clickable; for example, an ally in column 4 with haniRight 1 may
        // reach every free cell of columns 3, 4 and 5.
        for (int i = chr.masX - 1; i <= chr.masX + 1; i += 2)
		{
			if (!isHaniPal(i, chr.IsEne())) continue;
			for (int j = 0; j < 3; j++)
			{
				Chara pal = getChrOfPos(i, j);
				if (pal != null && pal.isEnabled()) continue;
				Mas mas = _mass[i][j];
				mas.StartSel();
			}
		}
        // The unit's own cell is skipped here because getChrOfPos finds the unit itself standing
        // on it.
        for (int i = 0; i < 3; i++)
        {
            Chara pal = getChrOfPos(chr.masX, i);
            if (pal != null && pal.isEnabled()) continue;
            Mas mas = _mass[chr.masX][i];
            mas.StartSel();
        }
		this._turnNext = turnNext;
		_blockSelMas = false;
	}

	/// <summary>
	/// 攻撃開始の情報のみクリック可能になり目立たせる
	/// </summary>
	/// <param name="chr">攻撃するキャラ(誰から見た攻撃か？撃ち出しを左右どちらにするか決める)</param>
	/// <param name="ixWaza">技ix(キャラの技スロット番号)</param>
	private void StartSelMasAtk(Chara chr, int ixWaza, MODE turnNext)
	{
		// The groups from GetAiteMass are kept in _listAiteMass, because hover highlighting and
		// SetAiteMass later look up the group of whichever cell is touched. Skill type 1 draws row
		// lines, 2 column lines and 3 cross lines; type 0 only marks the cells.
		_blockSelMas = true;
		var waza = Data.getWazaInf(chr.GetWaza(ixWaza));
		_listAiteMass = GetAiteMass(chr, waza);
		for (int n = 0; n < _listAiteMass.Count; n++)
		{
			foreach (Mas mas in (Mas[])_listAiteMass[n])
			{
				// Row groups are allocated at full length but may stop early at a switched-off
				// cell, leaving null tail slots.
				if (mas == null) break;
				mas.StartSel();
				switch (waza.type)
				{
					case 1:
						mas.StartLines(Mas.LINE_GYOU_1);
						break;
					case 2:
						mas.StartLines(Mas.LINE_RETSU_1);
						break;
					case 3:
						mas.StartLines(Mas.LINE_CROSS);
						break;
				}
			}
		}
		this._turnNext = turnNext;
		_blockSelMas = false;
	}

	//  -------------------------------------------------

	/// <summary>
	/// 「相手と隣接している方のマス」(バトル中の「対象のマス」)のVectorを、変数aiteMassに入れる
	/// </summary>
	/// <returns>bool:その相手のマスに何かいるか？</returns>
	/// <param name="mas">選んだマス</param>
	private bool SetAiteMass(Mas mas)
	{
		// Finds the group containing the clicked cell and copies its cell coordinates into
		// aiteMass, leaving (-1,-1) after the last real cell. It returns true only if some cell in
		// the group holds an enabled unit. It returns false when the cell belongs to no group, so
		// MODE.turn_waitAtk2 then shows the no-target alert.
		Mas[] masago = GetAiteMass(mas);
		if (masago == null) return false;
		aiteMass = new Vector2[masago.Length];
		for (int i = 0; i < aiteMass.Length; i++)
		{
			aiteMass[i] = new Vector2(-1, -1);
		}
		bool flg = false;
		for (int m = 0; m < masago.Length; m++)
		{
			if (masago[m] == null) break;
			aiteMass[m] = new Vector2(masago[m].PosX, masago[m].PosY);
			if (!flg)
			{
				var chr = getChrOfMas(masago[m]);
				if (chr != null && chr.isEnabled())
				{
					flg = true;
				}
			}
		}
		return flg;
	}

	/// <summary>
	/// 「相手と隣接している方のマス」(バトル中の「対象のマス」)の配列を返す
	/// </summary>
	/// <param name="mas">升目</param>
	/// <returns>「相手と隣接している方のマス」(バトル中の「対象のマス」)の配列</returns>
	private Mas[] GetAiteMass(Mas mas)
	{
		// A linear search in list order; if a cell appears in several groups, the first group
		// wins. The method needs _listAiteMass to be set, which StartSelMasAtk does and StopSelMas
		// undoes.
		for (int n = 0; n < _listAiteMass.Count; n++)
		{
			Mas[] masago = (Mas[])_listAiteMass[n];
			for (int m = 0; m < masago.Length; m++)
			{
				if (masago[m] == mas) return masago;
			}
		}
		return null;
	}

	/// <summary>
	/// 変数aiteMassを空
	/// </summary>
	private void StopSelMas()
	{
		// Clearing the list also turns BrightLines into a no-op until the next StartSelMasAtk.
		_listAiteMass = null;
		for (int i = 0; i < _mass.Length; i++)
		{
			for (int j = 0; j < _mass[i].Length; j++)
			{
				Mas mas = _mass[i][j];
				mas.StopSel();
				mas.StopLines();
			}
		}
	}

	/// <summary>
	/// 「相手と隣接している方のマス」(バトル中の「対象のマス」)を光らせる
	/// </summary>
	/// <param name="mas">このマス</param>
	/// <param name="val">光らせるか</param>
	private void BrightLines(Mas mas, bool val)
	{
		// Hovering any cell of a group lights the whole group, so the player sees every cell the
		// attack would hit.
		if (_listAiteMass != null)
		{
			Mas[] masago = GetAiteMass(mas);
			if (masago != null)
			{
				for (int i = 0; i < masago.Length; i++)
				{
					// A row cut short by a switched-off cell ends at its first null.
					if (masago[i] == null) break;
					masago[i].BrightLines(val);
				}
			}
		}
	}
	
	/// <summary>
	/// HPやMPを表示
	/// </summary>
	private void ViewStsOfMas(Mas mas)
	{
		// Only acts in placement modes (through readyEnd in MODE order); during battle the turn
		// flow controls the status panel.
		if (_mode > MODE.readyEnd) return;
		Chara chr = getChrOfMas(mas);
		if (chr != null)
		{
			ViewSts(chr);
			ViewWaza(chr);
		}
	}

	/// <summary>
	/// HPやMPを非表示
	/// </summary>
	private void HideStsOfMas(Mas mas)
	{
		if (_mode > MODE.readyEnd) return;
		HideSts();
		HideWaza();
	}

	/// <summary>
	/// 現在選択している升目の情報を表示する
	/// </summary>
	public void SelMasEnter(Mas mas)
	{
		// On mobile, enter and exit events are ignored unless a drag is in progress; a touch goes
		// through SelMasDown instead, which shows the info itself.
		if(Util.isMobile() && !IsDrag)	return;
		ShowSelMas(mas);
	}

	private void ShowSelMas(Mas mas)
	{
		mas.StopRotate();
		_masEnter = mas;
		BrightLines(mas, true);
		ViewStsOfMas(mas);
	}

	/// <summary>
	/// 指していたマスの情報を非表示にする
	/// </summary>
	public void SelMasExit(Mas mas)
	{
		if(Util.isMobile() && !IsDrag)	return;
		HideSelMas(mas);
	}

	private void HideSelMas(Mas mas)
	{
		mas.StartRotate();
		// Leaving the cell where the drag began sets _isDragTrue, which tells SelMasUp that this
		// was a real drag rather than a tap.
		if(IsDragMas(mas) && !IsDragTrue) StartDragTrue();
		_masEnter = null;
		BrightLines(mas, false);
		HideStsOfMas(mas);
	}

	/// <summary>
	/// A drag can only start while IsDraggable is set, which MODE.ready turns on and Ready2 turns
	/// off. Every press then ends in SelMas, so in ready1 the press itself picks the unit and
	/// queues ready2.
	/// </summary>
	public void SelMasDown(Mas mas)
	{
		if(IsDraggable) 
		{
			StartDrag(mas);
			if(Util.isMobile())
			{
				ShowSelMas(mas);
			}
		}
		else if(Util.isMobile())
		{
			HideSelMas(_masDrag);
		}
		SelMas(mas);
	}
	
	/// <summary>
	/// A release on the pressed cell without ever leaving it counts as a tap. It ends the drag
	/// without selecting, so placement stays in ready3 and waits for a second tap on the
	/// destination. After a real drag, the hovered cell, or the pressed one if none is hovered, is
	/// selected as the drop target.
	/// </summary>
	public void SelMasUp(Mas mas)
	{
		if(!IsDrag) return;
		if(IsDragMas(mas) && !IsDragTrue)	//スマホの特別仕様
		{
        	EndDrag(null);
		}
		else
		{
			HideStsOfMas(mas);
			if(_masEnter == null)	EndDrag(mas);	//押したマスを離した
			else	EndDrag(_masEnter);
		}
	}

	private bool IsDraggable
	{
		get { return _isDraggable; }
		set { _isDraggable = value; }
	}

	private bool IsDrag
	{
		get { return _isDrag; }
	}

	private bool IsDragTrue
	{
		get { return _isDragTrue; }
	}

	private void StartDrag(Mas mas)
	{
		_masDrag = mas;
		_isDrag = true;
	}
	
	private void StartDragTrue()
	{
		_isDragTrue = true;
	}
	
	/// <summary>
	/// モンスターをマスの位置に動かしてマスを選択する
	/// </summary>
	private void EndDrag(Mas mas)
	{
		// Both flags are cleared before SelMas, so the mode that fires does not see a drag still
		// in progress.
		_isDrag = false;
		_isDragTrue = false;
		if(mas != null)
		{
			SelMas(mas);
		}
	}

	private bool IsDragMas(Mas mas)
	{
		return IsDrag && mas == _masDrag;
	}

	private void StartDragMons(Monster mons)
	{
		_monsDrag = mons;
	}
	
	/// <summary>
	/// Removes the ghost unit that follows the pointer; it is safe to call when no drag is active.
	/// </summary>
	private void EndDragMons()
	{
		if(_monsDrag != null)
		{
			_monsDrag.Vanish();
			_monsDrag.DestroyObj();
			_monsDrag = null;
		}
	}

	/// <summary>
	/// モンスター操作時のアップデート処理
	/// </summary>
	private void UpdateDrag()
	{
		// Runs from LateUpdate each frame. It turns the pointer's screen position into a 3D-camera
		// world point, then into 2D-camera space, so the ghost sits under the pointer.
		if(_monsDrag != null)
		{
			Vector3 mp = Input.mousePosition;
			Vector3 mp3dPos = Camera3D.ScreenToWorldPoint(mp);
			Vector3 mp2d = WorldTo2DPos(mp3dPos);
			_monsDrag.X = mp2d.x;
			_monsDrag.Y = mp2d.y;
		}
	}

	public void SelMas(Mas mas)
	{
		// _masSeled is taken from _mass by the clicked cell's own coordinates. The queued mode is
		// used once, so further clicks before the next StartSel* call change only the selected
		// cell.
		_blockSelMas = true;
		Util.Log("Main#SelMas mode=" + _mode + " (" + mas.PosX + ", " + mas.PosY + ")");
		_masSeled = _mass[mas.PosX][mas.PosY];
		if (_turnNext != MODE.neutral)
		{
			next(_turnNext);
			_turnNext = MODE.neutral;
		}
		_blockSelMas = false;
	}
	
	/// <summary>
	/// ゴゴゴ・・・ゴミ箱
	/// </summary>
	private void InitGomi()
	{
		_gomi.Init(this);
		_restUnits = new ArrayList();
	}
	
	public void SelGomiEnter()
	{
		if(_mode == MODE.ready3) print("Main#SelGomiEnter");
	}

	public void SelGomiExit()
	{
	}

	public void SelGomiDown()
	{
		// Only during ready3, while a unit is being dragged, does pressing the bin take out the
		// unit from the drag origin; the other bin handlers only log.
		if(_mode == MODE.ready3)
		{
			print("Main#SelGomiDown");
			RestUnit(getChrOfMas(_masSeled0));
		}
	}
	
	public void SelGomiUp()
	{
		if(_mode == MODE.ready3) print("Main#SelGomiUp");
	}
	
	/// <summary>
	/// ユニットを一時的に戦闘不能状態にする
	/// </summary>
	private void RestUnit(Chara chr)
	{
		if(chr == null) return;
		// Units in _restUnits are skipped by InitDeck and RecovDeck for the rest of this scene.
		// DeckHanei runs while the unit is still on the board, so it keeps its deck slot.
		_restUnits.Add(chr);
		// The whole ally side is rebuilt without the unit, with no entry animation; the placement is kept first.
		DeckHanei();
		ClearChrs(0);
		InitDeck(true);
	}

	private void SetUIPos(Transform tran, float x, float y)
	{
		// The offsets are relative to the canvas position, and the two-argument Vector3
		// constructor sets z to 0.
		tran.position = new Vector3(
			_canvas.transform.position.x + x,
			_canvas.transform.position.y + y);
	}
	
	private void StopBtns()
	{
		StopBtn(_btnCenter0);
		StopBtn(_btnCenter1);
		StopBtn(_btnCenter2);
		StopBtn(_btnTop);
		StopBtn(_btnBottom);
		StopBtn(_btnItm);
	}
	
	/// <summary>
	/// ボタンUIを表示
	/// </summary>
	private void StartBtnR(Button btn, string str)
	{
		// Finds the label through a child named "Text". Unlike StartBtn, it keeps the button where
		// the scene placed it.
		Text text = btn.transform.Find("Text").GetComponent<Text>();
		text.text = str;
		btn.gameObject.SetActive(true);
	}

	/// <summary>
	/// ボタンUIを表示
	/// </summary>
	private void StartBtn(Button btn, string str, float x = 0, float y = 0)
	{
		Text text = btn.transform.Find("Text").GetComponent<Text>();
		text.text = str;
		SetUIPos(btn.transform, x, y);
		btn.gameObject.SetActive(true);
	}

	/// <summary>
	/// ボタンUIを消去
	/// </summary>
	private void StopBtn(Button btn)
	{
		btn.gameObject.SetActive(false);
	}

	#region --- Button ---
	public void OnClickRestart()
	{
		// In the end modes this reloads the scene, and the static stage fields decide what loads.
		// In any placement mode, CheckReady runs: the first failing rule is shown in an alert,
		// otherwise the mode moves to readyEnd, which Update processes next frame. Other modes
		// ignore the click.
		AppSound.playSe(AppSound.SE_ON);
		switch (_mode)
		{
			case MODE.endWait:
			case MODE.endSurv:
			case MODE.endQuest:
				Restart();
				break;
			case MODE.ready:
				{
					string msg = CheckReady();
					if (msg != null)
					{
						AlertViewController.Show("NG", msg);
					}
					else
					{
						next(MODE.readyEnd);
					}
				}
				break;
			case MODE.ready1:
				{
					string msg = CheckReady();
					if (msg != null)
					{
						AlertViewController.Show("NG", msg);
					}
					else
					{
						next(MODE.readyEnd);
					}
				}
				break;
			case MODE.ready2:
				{
					string msg = CheckReady();
					if (msg != null)
					{
						AlertViewController.Show("NG", msg);
					}
					else
					{
						next(MODE.readyEnd);
					}
				}
				break;
			case MODE.ready3:
				{
					string msg = CheckReady();
					if (msg != null)
					{
						AlertViewController.Show("NG", msg);
					}
					else
					{
						next(MODE.readyEnd);
					}
				}
				break;
			case MODE.ready4:
				{
					string msg = CheckReady();
					if (msg != null)
					{
						AlertViewController.Show("NG", msg);
					}
					else
					{
						next(MODE.readyEnd);
					}
				}
				break;
		}
	}

	/// <summary>
	/// In ready1, survival and quest go through ConfEndSurvOrQuest without a return target, while
	/// an area stage asks for confirmation and returns to camp. _blockSelMas stays raised until
	/// either alert button is pressed.
	/// </summary>
	public void OnClickBtn1()
	{
		// NG
		AppSound.playSe(AppSound.SE_OFF);
		print("Main#OnClickBtn1 mode=" + _mode);
		switch (_mode)
		{
			case MODE.ready1:
				if (_noStg == -2)
				{
					ConfEndSurvOrQuest(0, false);
				}
				else if (_noStg == -3)
				{
					ConfEndSurvOrQuest(1, false);
				}
				else
				{
					_blockSelMas = true;
					AlertViewController.Show(Data.g("cnf", new string[0]), Data.g("cnfbtlend", new string[0]), new AlertViewOptions() {
						cancelButtonTitle = Data.g("iie"),
						cancelButtonDelegate = () => {
							_blockSelMas = false;
						},
						okButtonTitle = Data.g("yes"),
						okButtonDelegate = () => {
							_blockSelMas = false;
							BackToCamp();
						}
					});
				}
				break;
			case MODE.endWait:
				BackToCamp();
				break;
			case MODE.endSurv:
				ConfEndSurvOrQuest(0, true);
				break;
			case MODE.endQuest:
				ConfEndSurvOrQuest(1, true);
				break;
		}
	}
	
	/// <summary>
	/// In endWait this steps _noStg back by one before reloading, undoing the increment endWin made
	/// when it prepared the next stage. For example, after winning stage 2 endWin set 3, and this
	/// restores 2. At 0 nothing is subtracted.
	/// </summary>
	public void OnClickBtn2()
	{
		// OK
		AppSound.playSe(AppSound.SE_ON);
		switch (_mode)
		{
			case MODE.endWait:

				// リプレイ
				if (_noStg > 0) _noStg--;
				Save.SaveSceneBattle();
				Restart();
				break;
		}
	}

	/// <summary>
	/// The elixir is usable only in ready1. The stock is checked before asking, and the item is
	/// consumed only if RecovAllDeck healed someone. In that case the item count is lowered in both
	/// places, the data is saved, and the board is rebuilt through OnChgMenuTgl(_deck) so restored
	/// HP shows; if nobody needed healing, the item is kept.
	/// </summary>
	public void OnClickBtnItm()
	{
		// エレキサー使用
		AppSound.playSe(AppSound.SE_ON);
		switch (_mode)
		{
			case MODE.ready1:
				if (Save.survItm <= 0)
				{
					AlertViewController.Show(Data.g("fls"), Data.g("elxng"));
				}
				else
				{
					AlertViewController.Show(Data.g("elxsbj"), Data.g("elxmsg", Save.survItm + ""), new AlertViewOptions() {
						cancelButtonTitle = Data.g("iie"),
						cancelButtonDelegate = () =>
						{
						},
						okButtonTitle = Data.g("yes"),
						okButtonDelegate = () =>
						{
							if (RecovAllDeck())
							{
								Save.survItm--;
								Save.DecItm(Data.NO_ITM_ELIX);
								Save.SaveDt();
								OnChgMenuTgl(_deck);
								AppSound.playSe(AppSound.SE_KENKYUU);
								AlertViewController.Show(Data.g("sccs"), Data.g("elxok"));
							}
							else
							{
								AlertViewController.Show(Data.g("fls"), Data.g("elxng2"));
							}
						}
					});
				}
				break;
		}
	}
	#endregion ---

	/// <summary>
	/// Puts the survival run back to its idle values (area -1, round 0) and saves; EndQuest does
	/// the same for the quest run with qno -1 and round 0.
	/// </summary>
	private void EndSurv()
	{
		Save.survArea = -1;
		Save.survNow = 0;
		Save.SaveDt();
	}

	private void EndQuest()
	{
		Save.qno = -1;
		Save.qround = 0;
		Save.SaveDt();
	}
	
	/// <summary>
	/// type 0 is survival and 1 is quest. needBack is true when called from the result screen, so
	/// cancelling returns to endWin to redraw its buttons. At round 0 the run is ended at once.
	/// Otherwise a second dialog either ends the run and returns to camp, or quits the application
	/// without calling EndSurv or EndQuest.
	/// </summary>
	private void ConfEndSurvOrQuest(int type, bool needBack)
	{
		string nmBtl = type == 0 ? Data.g("svl") : Data.g("qst");
		AlertViewController.Show(Data.g("cnf", new string[0]), Data.g("btlabrt", new string[]{ nmBtl }), new AlertViewOptions() {
			cancelButtonTitle = Data.g("iie"),
			cancelButtonDelegate = () => {
				_blockSelMas = false;
				if (needBack)
				{
					next(MODE.endWin);
				}
			},
			okButtonTitle = Data.g("yes"),
			okButtonDelegate = () => {
				// Save.qround and Save.survNow count rounds already won, so at 0 there is no
				// progress to keep and no second question is asked.
				if (type == 1)
				{
					// ---------------------------------------- クエストを終了する
					if (Save.qround <= 0)
					{
						_blockSelMas = false;
						EndQuest();
						BackToCamp();
						return;
					}
				}
				else
				{
					// ---------------------------------------- サバイバルを終了する
					if (Save.survNow <= 0)
					{
						_blockSelMas = false;
						EndSurv();
						BackToCamp();
						return;
					}
				}
				
				AlertViewController.Show(Data.g("cnf", new string[0]), Data.g("btlabrtex", new string[]{ nmBtl }), new AlertViewOptions() {
					cancelButtonTitle = Data.g("end"),
					cancelButtonDelegate = () => {
						_blockSelMas = false;
						if (type == 1)
						{
							EndQuest();
						}
						else
						{
							EndSurv();
						}
						BackToCamp();
					},
					okButtonTitle = Data.g("abrt"),
					okButtonDelegate = () => {
						if (Util.DBG) Debug.LogError("Main CAN'T EXIT BECAUSE EDITOR");
						Application.Quit();
					}
				});
			}
		});
	}

	/// <summary>
	/// AutoトグルをON/OFF切り替えて、[技待ち]になってたら手動操作にする
	/// </summary>
	public void OnChgTglAuto()
	{
		// Switching Auto on during battle clears the manual controls; the waiting modes then call
		// CheckTglAuto next frame and pick an automatic action for the current unit. The choice is
		// stored in Save.FlgAuto either way.
		if (_tglAuto.isOn && _mode >= MODE.turn)
		{
			// [技待ち]なら手動解除(トグルボタンを切り替えたから)
			ManualOk();
		}
		Save.FlgAuto = _tglAuto.isOn;
	}
	
	private void ViewMenu()
	{
		_menu.SetActive(true);
	}

	private void HideMenu()
	{
		_menu.SetActive(false);
	}
	
	/// <summary>
	/// A one-off automatic choice for the current unit, independent of the Auto toggle;
	/// AutoActOk(0) enters MODE.act without the usual thinking delay.
	/// </summary>
	public void OnMenuAuto()
	{
		ManualOk();
		AutoAct(chrNow);
		AutoActOk(0);
	}
	
	/// <summary>
	/// The act step's default branch handles the pass and increments _passTurn.
	/// </summary>
	public void OnMenuPass()
	{
		ManualOk();
		kindAct = Act.pass;
		AutoActOk(0);
	}
	
	/// <summary>
	/// Escaping sets every ally to hp 0 and column -1 through EscapeAll(0). The next MODE.turn then
	/// finds no units in the ally range, so the enemy side is declared the winner and the normal
	/// loss path runs.
	/// </summary>
	public void OnMenuQuit()
	{
		_blockSelMas = true;
		AlertViewController.Show(Data.g("esc", new string[0]), Data.g("escex", new string[0]), new AlertViewOptions() {
			cancelButtonTitle = Data.g("iie"),
			cancelButtonDelegate = () => {
				_blockSelMas = false;
			},
			okButtonTitle = Data.g("yes"),
			okButtonDelegate = () => {
				_blockSelMas = false;
				ManualOk();
				EscapeAll(0);
				HideSts();
				HideMark();
				if (SaveAreaWait()) Save.SaveDt();
				next(MODE.turn);
				wait(20);
			}
		});
	}

	public bool BlockSelMas
	{
		get { return _blockSelMas; }
	}
	
	/// <summary>
	/// 選択中ユニットのHPとMPを表示
	/// </summary>
	private void ViewSts(Chara chr)
	{
		// The cost line appears only during placement and only in a quest with a cost condition;
		// in battle it is always hidden.
		_sts0.View(chr);
		if (_mode > MODE.readyEnd)
		{
			_sts0.HideCost();
		}
		else if (_noStg == -3 && Save.NowQuestInf().isJknCost())
		{
			_sts0.ViewCost(chr.getStsCost());
		}
	}

	/// <summary>
	/// HPとMPを非表示
	/// </summary>
	private void HideSts()
	{
		_sts0.Hide();
	}

	/// <summary>
	/// 技対象のキャラの技リストを表示
	/// </summary>
	private void ViewWaza(Chara chr)
	{
		_wazas.View(chr);
	}

	/// <summary>
	/// 技リストを非表示
	/// </summary>
	private void HideWaza()
	{
		_wazas.Hide();
	}
	
	/// <summary>
	/// 技を切り替えたら、攻撃するマスを変える
	/// </summary>
	/// <param name="ix">技№</param>
	public void OnChgWaza(int ix)
	{
		// StopSelMas runs first so old highlights and the old target groups do not mix with the
		// new ones. With a skill toggled on, attack targets are offered with turn_waitAtk2 queued;
		// with it toggled off, the unit's move cells are offered again.
		StopSelMas();
		if (_wazas.IsOn(ix))
		{
			// 攻撃可能なマスを選べるようになる
			StartSelMasAtk(chrNow, ix, MODE.turn_waitAtk2);
			next(MODE.turn_waitAtk);
		}
		else
		{
			// 移動可能なマスを選べるようになる
			StartSelMasMove(chrNow, MODE.turn_wait2);
			next(MODE.turn_wait);
		}
	}

	private void ActiveSts(bool active, int type = 2)
	{
		// type 0 covers allies only, 1 enemies only, and 2 or any other value both sides; disabled
		// units are skipped.
		int ixs0, ixs1;
		switch (type)
		{
			case 0:
				ixs0 = ixs1 = 0;
				break;
			case 1:
				ixs0 = ixs1 = 1;
				break;
			default:
			case 2:
				ixs0 = 0;
				ixs1 = 1;
				break;
		}
		for (int ixs = ixs0; ixs <= ixs1; ixs++)
		{
			int sui = chrs[ixs].Length;
			for (int i = 0; i < sui; i++)
			{
				Chara chr = chrs[ixs][i];
				if(chr == null) continue;
				if (!chr.isEnabled()) continue;
				if (active)
				{
					chr.mini.ViewHp();
					chr.mini.ViewLv();
				}
				else
				{
					chr.mini.HideHp();
					chr.mini.HideLv();
				}
			}
		}
	}

	/// <summary>
	/// バトル中の「対象のマス」(攻撃対象となる可能性のあるマス)を光らせる
	/// </summary>
	/// <param name="masX">マスX座標</param>
	/// <param name="masY">マスY座標</param>
	private void ViewTarget(int masX, int masY)
	{
		Mas mas = _mass[masX][masY];
		mas.StartTarget();
	}

	/// <summary>
	/// 「対象のマス」(攻撃対象となる可能性のあるマス)を光らせるのをやめる
	/// </summary>
	/// <param name="masX">マスX座標</param>
	/// <param name="masY">マスY座標</param>
	private void HideTarget(int masX, int masY)
	{
		Mas mas = _mass[masX][masY];
		mas.StopTarget();
	}

	#region --- アニメーション ---

	/// <summary>
	/// Reuses the number object owned by the unit's mini status rather than creating one.
	/// </summary>
	private void AnimDmg(Chara chr, int val, float delay, float time)
	{
		Num num = chr.mini.getNum();
		num.gameObject.SetActive(true);
		num.Init(val+"");
		num.Anim(delay, time);
	}

	private void AnimLvup(Chara chr, float delay, float time)
	{
		AnmLvup lvup = chr.mini.getLvup();
		lvup.gameObject.SetActive(true);
		lvup.Init("LVUP!!");
		lvup.Anim(delay, time);
	}

	/// <summary>
	/// Delay and duration are scaled by Save.GetWeightBtlFloat here, and the coroutine is started
	/// by name so the struct arrives as its single argument. The effect appears after delay seconds
	/// and is removed time seconds later.
	/// </summary>
	private void StartAnimEffect(TokenMgr<Effect> effect, float x, float y, float delay, float time)
	{
		delay = Save.GetWeightBtlFloat(delay);
		time = Save.GetWeightBtlFloat(time);
		var param = new ParamAnimEffect(x, y, delay, time, effect);
		StartCoroutine("CoroutineAnimEffect", param);
	}

	private IEnumerator CoroutineAnimEffect(ParamAnimEffect param)
	{
		yield return new WaitForSeconds(param.delay);
		var ef = Effect.Add(param.effect, param.x, param.y);
		yield return new WaitForSeconds(param.time);
		ef.Vanish();
	}

	/// <summary>
	/// This overload does not scale its timing, so callers such as AnimEffectAtk scale delay and
	/// time before calling it.
	/// </summary>
	private void StartAnimEffect(string nmCoroutine, float x, float y, float delay, float time)
	{
		var param = new ParamAnimEffect(x, y, delay, time, null);
		StartCoroutine(nmCoroutine, param);
	}
	
	private void AnimEffectAtk(float x, float y, float delay, float time)
	{
		delay = Save.GetWeightBtlFloat(delay);
		time = Save.GetWeightBtlFloat(time);
		StartAnimEffect("CoroutineAnimEffectAtk", x, y, delay, time);
	}

	private IEnumerator CoroutineAnimEffectAtk(ParamAnimEffect param)
	{
		yield return new WaitForSeconds(param.delay);
		var ef = Effect.AddAtk(param.x, param.y);
		yield return new WaitForSeconds(param.time);
		ef.Vanish();
	}
	#endregion ---

	/// <summary>
	/// With a positive scaled delay, the status starts inside a coroutine, timed with the hit
	/// animation; otherwise it starts at once. The lambda reads chrNow when it runs.
	/// </summary>
	private void WaitStartSick(Chara chr, Data.SICK sick, float delay)
	{
		delay = Save.GetWeightBtlFloat(delay);
		if (delay > 0f)
		{
			StartCoroutine(DelayProc(delay, () =>
			{
				chr.SickStart(sick, chrNow);
			}));
		}
		else
		{
			chr.SickStart(sick, chrNow);
		}
	}
	
	private IEnumerator DelayProc(float waitTime, System.Action action)
	{
		yield return new WaitForSeconds(waitTime);
		action();
	}

	/// <summary>
	/// unionのとき用
	/// </summary>
	private void Awake()
	{
		// The background comes from the quest's map in a quest, otherwise from _area. iTween then
		// calls UpdateChgBg on this object with values from 0 to 1 over half a second, fading the
		// image in.
		System.GC.Collect();
		_baseGround.SetActive(false);
		HideMenu();
		_menuTgl.gameObject.SetActive(false);
		_tglAuto.gameObject.SetActive(false);
		Util.Log("Main#Awake area=" + _area);
		if (_noStg == -3)
		{
			_imgBg.sprite = Data.BgSpr(Data.AREA_BG[Save.NowQuestInf().map]);
		}
		else
		{
			_imgBg.sprite = Data.BgSpr(Data.AREA_BG[_area]);
		}
		iTween.ValueTo(_imgBg.gameObject, iTween.Hash(
			"time", 0.5f,
			"from", 0f,
			"to", 1f,
			"onupdate", "UpdateChgBg",
			"onupdatetarget", gameObject));
	}

	/// <summary>
	/// 背景をフェードアウトする
	/// </summary>
	private void FadeOut(string lisComp)
	{
		// The reverse fade; when it finishes, iTween calls the method named by lisComp on this
		// object.
		iTween.ValueTo(_imgBg.gameObject, iTween.Hash(
			"time", 0.5f,
			"from", 1f,
			"to", 0f,
			"onupdate", "UpdateChgBg",
			"onupdatetarget", gameObject,
			"oncomplete", lisComp,
			"oncompletetarget", gameObject));
	}

	private void UpdateChgBg(float val)
	{
		var col = _imgBg.color;
		col.a = val;
		_imgBg.color = col;
	}

	private void Start()
	{
		// The effect pools are created before any attack can use them. Setting MODE.load makes
		// Update idle until the Init coroutine has run StartStage, which ends in MODE.ready
		// through StartReady.
		Data.InitCamera(_canvas);
		Effect.parentAtk = new TokenMgr<Effect>("EffectAtk", MAX_SUU_MEMBER);
		Effect.parentFire = new TokenMgr<Effect>("EffectFire", MAX_SUU_MEMBER);
		Effect.parentBaku = new TokenMgr<Effect>("EffectBaku", 2);
		MsgInit();
		InitGomi();
		_mark.SetActive(false);
		iTween.RotateTo(_mark, iTween.Hash(
			"z", 180,
			"time", 0.5,
			"easeType", "linear",
			"loopType", "loop"
		));
		next(MODE.load);
		StartCoroutine(Init());
	}

	/// <summary>
	/// Data and Save are loaded before StartStage reads decks, stages and quest rounds. The Auto
	/// toggle and status panels are enabled only after the board exists.
	/// </summary>
	private IEnumerator Init()
	{
		Data.Load();
		Save.Init();
		Init0();
		Save.LoadGameConfig();
		Save.LoadSceneBattle();
		yield return new WaitForSeconds(0.2f);
		StartStage();
		_tglAuto.isOn = Save.FlgAuto;
		_tglAuto.gameObject.SetActive(true);
		_sts0.Init();
		_wazas.Init();
	}
	
	private void StartStage()
	{
		// Column i is placed at x = -3 + i and row j at y = 1 - j; for example, cell [3][1] lands
		// at (0,0). That one cell reuses _baseGround itself instead of a clone.
		_mass = new Mas[6][];
		float posXInit = -3f;
		for (int i = 0; i < _mass.Length; i++)
		{
			_mass[i] = new Mas[3];
			float posYInit = 1f;
			for (int j = 0; j < _mass[i].Length; j++)
			{
				if (i == 3 && j == 1)
				{
					_mass[i][j] = _baseGround.GetComponent<Mas>();
					_baseGround.SetActive(true);
				}
				else
				{
					_mass[i][j] = AddMas(posXInit, posYInit).GetComponent<Mas>();
				}
				Vector3 g2dPos = GetGroundPos2D(i, j);
				_mass[i][j].X = g2dPos.x;
				_mass[i][j].Y = g2dPos.y;
				_mass[i][j].Init(this, i, j);
				posYInit--;
			}
			posXInit++;
		}
		_baseMini.SetActive(false);
		chrs = new Chara[2][];
		InitDeck(false);
		_maxTurn = MAX_SUU_TURN;
		chrs[1] = new Chara[MAX_SUU_MEMBER];
		// Survival uses a fixed level 4 and a quest uses its round's level. A stage won at least
		// Save.SUU_LV_STG times uses the level picked by the player in _lv; otherwise
		// Save.GetBtlLv decides.
		if (_noStg == -2)
		{
			_lvNow = 4;
		}
		else if (_noStg == -3)
		{
			_lvNow = Save.NowQuestRound().lv;
		}
		else if (Save.areas[_area][_noStg].suuWin >= Save.SUU_LV_STG)
		{
			_lvNow = _lv;
		}
		else
		{
			_lvNow = Save.GetBtlLv(_area, _noStg);
		}
		if (_noStg == -2)
		{
			// --- サバイバル ---
			int kei = Data.AREA2KEI[_area];
			// Data.AREA2KEI decides the survival pool: -1 admits every character, -2 only
			// fire-attribute ones, and any other value one lineage. Each row of enemies has room
			// for the whole pool, since every candidate goes into exactly one row.
			int[][] enemies = new int[3][];
			int len;
			switch (kei)
			{
				case -1:
					len = Data.getSuuChr();
					break;
				case -2:
					len = 6;
					break;
				default:
					len = Data.SuuKei(kei);
					break;
			}
			enemies[0] = new int[len];
			enemies[1] = new int[len];
			enemies[2] = new int[len];
			int[] suu = new int[3];
			for (int i = 0; i < Data.getSuuChr(); i++)
			{
				var chr = Data.getChrInf0(i);
				bool f;
				if (kei < 0)
				{
					if (kei == -2)
					{
						f = chr.zoku == Data.ZOKU.fire;
					}
					else
					{
						f = kei == -1;
					}
				}
				else
				{
					f = (int)chr.Keitou == kei;
				}
				if (!f) continue;
				int lvgr;
				// Candidates are split into three cost bands: cost up to 230 goes to band 2, up to
				// 310 to band 1, and above that to band 0. For example, cost 250 lands in band 1.
				if (chr.cost <= 230)
				{
					lvgr = 2;
				}
				else if (chr.cost <= 310)
				{
					lvgr = 1;
				}
				else
				{
					lvgr = 0;
				}
				enemies[lvgr][suu[lvgr]++] = chr.ixPal;
			}
			Util.shuffle(enemies[0], suu[0]);
			Util.shuffle(enemies[1], suu[1]);
			Util.shuffle(enemies[2], suu[2]);
			int[] cnt = new int[3];
			int sui = 9;
			// Nine slots, three from each band, are placed in shuffled order; slot i goes to
			// column i / 3, row i % 3, so slot 7 lands at column 2, row 1.
			int[] tbl = new int[] { 0, 1, 2, 0, 1, 2, 0, 1, 2 };
            Util.shuffle(tbl);
            for (int i = 0; i < sui; i++)
			{
				int lvgr = tbl[i];  // 0=強敵 1=中堅 2=雑魚
				// When a band has fewer units than slots, its index wraps to 0 and units repeat.
				// An empty band leaves its slots without an enemy.
				int ix = cnt[lvgr] ++;
				if (ix >= suu[lvgr])
				{
					if (suu[lvgr] <= 0) continue;
					cnt[lvgr] = ix = 0;
				}
				chrs[1][i] = new Chara();
				chrs[1][i].Init(enemies[lvgr][ix], _lvNow);
                AddMons(chrs[1][i], true, i / 3, i % 3);
			}
		}
		else if (_noStg == -3)
		{
			// --- クエスト ---
			var nowQuestRound = Save.NowQuestRound();
			_maxTurn = nowQuestRound.turn;
			var ary = nowQuestRound.Enes();
			int cntTeam = 0;
			// Row i of the quest layout is placed in column 2 - i, so the first row sits nearest
			// the ally side; negative entries leave that cell empty.
			for (int i = 0; i < 3; i ++)
			{
				if (i >= ary.Length) continue;
				for (int j = 0; j < ary[i].Length; j ++)
				{
					if (ary[i][j] < 0) continue;
					chrs[1][cntTeam] = new Chara();
					chrs[1][cntTeam].Init(ary[i][j], _lvNow, 0, -1, -1, nowQuestRound.boss);
					chrs[1][cntTeam].Log();
					AddMons(chrs[1][cntTeam], true, 2 - i, j);
					cntTeam ++;
				}
			}
		}
		else
		{
			// --- ステージ ---
			int[] rndRow = new int[3] { 0, 1, 2 };
			int cntMem = 0;
			// Each column gets a fresh shuffle of the three rows, so enemy n of a column lands on
			// a random row while columns keep their stage order.
			for (int line = 2; line >= 0; line--)
			{
				var stgInf = Data.GetStgInf(_area, _noStg);
				Util.shuffle(rndRow);
				var chrStgN = stgInf.EnesOfRow(line);
				for (int n = 0; n < chrStgN.Length; n++)
				{
					chrs[1][cntMem] = new Chara();
					chrs[1][cntMem].Init(chrStgN[n], _lvNow);
					AddMons(chrs[1][cntMem], true, line, rndRow[n]);
					cntMem++;
				}
			}
		}
		// The fronts must be known before any cell colouring or condition display below.
		updateHani();
		// --- クエストリミット ---
		if (_noStg == -3)
		{
			// In a quest the round's field layout switches cells off on both sides, and the enemy
			// side's cells play their rest animation now. The ally side is handled in EndReady,
			// after placement is confirmed.
			Data.QROUND curRound = Save.NowQuestRound();
			SetArea(0, curRound.field[0]);
			SetArea(1, curRound.field[1]);
			StartRest(1, 0.5f);
			ViewMass();
		}
		PaintInf2CpKei();
		StartReady();
		waitTime(0.5f);
		_passTurn = 0;
		_suuTurn = 0;
		PaintTurn();
		if (_noStg == -3)
		{
			PaintTurnLimit();
		}
		// --- デッキ切り替え ---
		int sui2 = Save.decks.Length;
		// The deck switcher appears only with more than one deck. Each toggle is passed whether
		// that deck currently holds any unit.
		if (sui2 > 1)
		{
			_menuTgl.SetHead(Data.g("dckchg"));
			for (int i = 0; i < sui2; i++)
			{
				bool flg = Save.GetSuuOfDeck(i) > 0;
				_menuTgl.AddTgl(Data.g("deckno", (i + 1) + ""), i == _deck, flg);
			}
			_menuTgl.SetListener(this);
		}
		else
		{
			_menuTgl.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ゲーム開始時の味方の編成にして囲みを強調する
	/// </summary>
	/// <param name="skipAnim">Unionゴミ箱後の再登場時はポヨンポヨンしないようにするという工夫</param>
	private void InitDeck(bool skipAnim)
	{
		// Deck slot i maps to a fixed cell through ixLineRow, the inverse of DeckHanei's (column -
		// 3) * 3 + row; for example, slot 5 becomes column 4, row 2. Units are skipped when their
		// index is out of range, the slot is empty, they were benched, or they have no HP left.
		chrs[0] = new Chara[MAX_SUU_MEMBER];
		int[][] ixLineRow = new int[][] {
			new int[] { 3, 0 },
			new int[] { 3, 1 },
			new int[] { 3, 2 },
			new int[] { 4, 0 },
			new int[] { 4, 1 },
			new int[] { 4, 2 },
			new int[] { 5, 0 },
			new int[] { 5, 1 },
			new int[] { 5, 2 },
		};
		int[] deck = Save.decks[_deck];
		for (int i = 0; i < deck.Length && i < MAX_SUU_MEMBER; i++)
		{
			if (deck[i] < 0 || deck[i] >= Save.MAX_STOCK) continue;
			var pal = Save.pals[deck[i]];
			if (pal == null) continue;
			if (_restUnits.IndexOf(pal) >= 0) continue;
			// Only area stages (_noStg >= 0) refill HP and CP on each build. Survival and quest
			// carry damage from round to round, so a unit at 0 HP stays out.
			if (_noStg >= 0)
			{
				pal.InitHp();
				pal.InitCp();
			}
			if (pal.hp <= 0) continue;
			pal.ixPal = deck[i];
			chrs[0][i] = pal;
			AddMons(chrs[0][i], false, ixLineRow[i][0], ixLineRow[i][1], skipAnim);
		}
	}
	
	/// <summary>
	/// 全デッキの全ユニットを回復
	/// </summary>
	private bool RecovAllDeck()
	{
		// Every deck is visited even after a success; the result is true if any deck had a unit
		// healed.
		bool ret = false;
		for (int i = 0, sui = Save.decks.Length; i < sui; i++)
		{
			if (RecovDeck(i))
			{
				ret = true;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// 指定デッキの全ユニットを回復
	/// </summary>
	private bool RecovDeck(int noDeck)
	{
		// Units already at getStsMhp are left untouched and do not count, so the result is false
		// when nothing needed healing.
		bool ret = false;
		int[] deck = Save.decks[noDeck];
		for (int i = 0; i < deck.Length && i < MAX_SUU_MEMBER; i++)
		{
			if (deck[i] < 0 || deck[i] >= Save.MAX_STOCK) continue;
			var pal = Save.pals[deck[i]];
			if (pal == null) continue;
			if (_restUnits.IndexOf(pal) >= 0) continue;
			if (pal.hp >= pal.getStsMhp()) continue;
			pal.InitHp();
			ret = true;
			pal.InitCp();
		}
		return ret;
	}

	private Monster GetNewMons(int kind, bool isEne, int line, int row)
	{
		// The prefab is loaded on every call; the same path also creates the drag ghost in Ready2.
		var prefab = Resources.Load("Prefabs/Monster") as GameObject;
		GameObject gameObj = Instantiate(prefab, new Vector3(), Quaternion.identity);
		var mons = gameObj.GetComponent<Monster>();
		mons.Init(kind, isEne, GetGroundPos2D(line, row));
		return mons;
	}
	
	/// <summary>
	/// モンスターを追加
	/// </summary>
	private void AddMons(Chara chr, bool isEne, int line, int row, bool skipAnim = false)
	{
		// InitBtl receives the side (0 allies, 1 enemies) and the cell before any object is built.
		int kind = chr.kind;
		chr.InitBtl(isEne ? 1 : 0, line, row);
		var miniObj = Instantiate(_baseMini);
		miniObj.SetActive(true);
		var mini = miniObj.GetComponent<MiniSts>();
		Vector3 scaleTmp = mini.transform.localScale;
		Vector2 sizeTmp = mini.CachedRectTransform.sizeDelta;
		Vector2 offsetMinTmp = mini.CachedRectTransform.offsetMin;
   		Vector2 offsetMaxTmp = mini.CachedRectTransform.offsetMax; 
		// SetParent keeps world position by default and adjusts local values. Scale, size and
		// offsets are captured before reparenting and written back afterwards so every copy
		// matches _baseMini.
		mini.transform.SetParent(_baseMini.transform.parent);
		mini.transform.localScale = scaleTmp;
		mini.CachedRectTransform.sizeDelta = sizeTmp;
		mini.CachedRectTransform.offsetMin = offsetMinTmp;
		mini.CachedRectTransform.offsetMax = offsetMaxTmp;
		var mons = GetNewMons(kind, isEne, line, row);
		if (!skipAnim)
		{
			// Unless skipAnim is set, the unit grows in over half a second from x scale 0 and y
			// scale 10.
			iTween.ScaleFrom(mons.gameObject, iTween.Hash(
				"time", 0.5f,
				"x", 0f,
				"y", 10f));
		}
		chr.mons = mons;
		chr.mini = mini;
		chr.ReposMini();
		chr.ViewMini();
	}

	/// <summary>
	/// モンスター・升目(使われていたらそこも透明にするが)消去
	/// </summary>
	private void ClearChrs(int group)
	{
		// Only enabled units have their objects destroyed and their slots nulled; disabled units
		// keep their slots.
		var sui = chrs[group].Length;
		for (int i = 0; i < sui; i++)
		{
			Chara chr = chrs[group][i];
			if (chr == null) continue;
			if (!chr.isEnabled()) continue;
			GameObject.Destroy(chr.mons.gameObject);
			GameObject.Destroy(chr.mini.gameObject);
			chrs[group][i] = null;
		}
	}

	/// <summary>
	/// 設置チェック
	/// </summary>
	private string CheckReady()
	{
		// Rules are checked in a fixed order, and the first failure decides the message. A null
		// result means the placement may start the battle.
		if (!CheckReadyMas()) return Data.g("ckrdyng0", new string[0]);
		if (!CheckReadyJknCp()) return Data.g("ckrdyng1", new string[0]);
		if (!CheckReadyJknLv()) return Data.g("ckrdyng2", new string[0]);
		if (!JknOnly()) return Data.g("ckrdyng3", new string[0]);
		return null;
	}
	
	private bool CheckReadyJknCp()
	{
		if (_noStg != -3) return true;
		var inf = Save.NowQuestInf();
		if (!inf.isJknCost()) return true;
		return CpKei() <= inf.jkn;
	}

	/// <summary>
	/// Only units on switched-off (inactive) cells are left out, because EndReady removes those
	/// units when the battle starts.
	/// </summary>
	private int CpKei()
	{
		int cpSum = 0;
		var sui = chrs[0].Length;
		for (int i = 0; i < sui; i++)
		{
			Chara chr = chrs[0][i];
			if(chr == null) continue;
			if (!chr.isEnabled())  continue;
			Mas mas = _mass[chr.masX][chr.masY];
			if (mas.Active)
			{
				cpSum += chr.getStsCost();
			}
		}
		return cpSum;
	}

	private bool CheckReadyJknLv()
	{
		if (_noStg != -3) return true;
		var inf = Save.NowQuestInf();
		if (!inf.isJknLv()) return true;
		return LvKei() <= -inf.jkn;
	}

	private int LvKei()
	{
		int lvSum = 0;
		var sui = chrs[0].Length;
		for (int i = 0; i < sui; i++)
		{
			Chara chr = chrs[0][i];
			if(chr == null) continue;
			if (!chr.isEnabled())  continue;
			Mas mas = _mass[chr.masX][chr.masY];
			if (mas.Active)
			{
				lvSum += chr.lv;
			}
		}
		return lvSum;
	}

	/// <summary>
	/// Compares each pair of units on active cells once, with j starting after i. Any two of the
	/// same kind fail the rule.
	/// </summary>
	private bool JknOnly()
	{
		if (_noStg != -3) return true;
		var inf = Save.NowQuestInf();
		if (!inf.isJknOnly()) return true;
		int sui = chrs[0].Length;
		for (int i = 0; i < sui; i++)
		{
			Chara chrO = chrs[0][i];
			if(chrO == null) continue;
			if (!chrO.isEnabled())  continue;
			Mas masO = _mass[chrO.masX][chrO.masY];
			if (masO.Active)
			{
				for (int j = i + 1; j < sui; j++)
				{
					Chara chrI = chrs[0][j];
					if(chrI == null) continue;
					if (!chrI.isEnabled())  continue;
					Mas masI = _mass[chrI.masX][chrI.masY];
					if(!masI.Active) continue;
					if (chrO.kind == chrI.kind)
					{
						return false;
					}
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Passes as soon as one enabled ally stands on an active cell, and fails for an empty or fully
	/// switched-off placement.
	/// </summary>
	private bool CheckReadyMas()
	{
		var sui = chrs[0].Length;
		for (int i = 0; i < sui; i++)
		{
			Chara chr = chrs[0][i];
			if(chr == null) continue;
			if (!chr.isEnabled())  continue;
			Mas mas = _mass[chr.masX][chr.masY];
			if (mas.Active)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// バトルの「設置開始」モードが開始されたときの処理
	/// </summary>
	private void StartReady()
	{
		// Sets up the placement screen and enters MODE.ready, where Update makes ally cells
		// clickable and moves on to ready1. The elixir button appears only in survival while some
		// are left.
		if (AppSound.instance != null) AppSound.instance.StartBgm(AppSound.instance.BGM_READY_BTL);
		StartBtnR(_btnTop, Data.g("btlstt", new string[0]));		// 「戦闘開始」ボタンを表示
		StartBtnR(_btnBottom, Data.g("end", new string[0]));	// 「終了」ボタンを表示
		if (_noStg == -2 && Save.survItm > 0)
		{
			StartBtnR(_btnItm, Data.g("elx", new string[0]));		// 「エレキサー」ボタンを表示
		}
		ActiveSts(true);										// (見方も敵も)ステータス(CMPバーやLVの数字)を表示
		PaintArea();											// エリア情報を表示
		SetMessage(Data.g("drgex", new string[]{ Chara.GetStrWithColor(Data.g("mytmnm"), false) }) + "\n\n\n\n\n\n");
		_menuTgl.gameObject.SetActive(true);
		next(MODE.ready);
	}

	/// <summary>
	/// 升目をクリックされたときの処理
	/// </summary>
	private void Ready2()
	{
		// Runs once after an ally cell is clicked in ready1. StartSelMas(0) made only occupied
		// ally cells clickable, so a unit is expected on the cell. The original is dimmed and a
		// ghost copy follows the pointer. New drags are blocked, and every cell of columns 3–5
		// becomes a drop target with ready4 queued.
		StopSelMas();														// すべてのに升目対し次のアニメを止める ・選択されたマスを含め、点滅させず色も戻す・マス目のまわりの水色の光を透明化する
		_masSeled0 = _masSeled;												// 選択された升目(変えた手が相手でない場合)
		
		Chara chr = getChrOfMas(_masSeled0);								// このマスに立ってる相手を選択する
		Util.Log("Main#Ready2 chr=" + chr + " masSeled=" + (_masSeled == _masSeled0));
		chr.mons.Alpha = 0.5f;												// ドラッグ中なのでアイコンを半透明にする
		Monster mons = GetNewMons(chr.kind, chr.IsEne(), chr.masX, chr.masY);// ドラッグ中のモンスターObjを作成
		mons.SetOrder(0);													// 並び順を気にしないことにして一番手前にする
		mons.transform.rotation = chr.mons.transform.rotation;				// 角度を合わせる
		StartDragMons(mons);												// ドラッグを開始して常にモンスターが手で動いているように見せる
		IsDraggable = false;												// ドラッグ開始を抑制
		StartSelArea(2, MODE.ready4);										// 設置できるエリアのマス全てクリック可能にして、選択後はマスを不可視化して遷移
		next(MODE.ready3);													// ドラッグ中状態、マスをクリックされるのを待つモードに変更
		AppSound.playSe(AppSound.SE_ON);
	}

	/// <summary>
	/// 選んだマスでドラッグ終了したときの処理
	/// </summary>
	private void Ready4()
	{
		// A drop on the origin cell cancels the move. Otherwise the dragged unit moves to the
		// target cell, and any ally already there is moved to the origin, swapping the two.
		StopSelMas();										// すべてのに升目対し次のアニメを止める ・選択されたマスを含め、点滅させず色も戻す・マス目のまわりの水色の光を透明化する
		
		Chara chr = getChrOfMas(_masSeled0);				// こっちのマスに立ってる見方を選択する
		Util.Log("Main#Ready4 chr=" + chr + " masSeled=" + (_masSeled == _masSeled0));
		if (chr != null)
		{
			chr.mons.Alpha = 1f;							// 普通の色にする
		}
		EndDragMons();										// ドラッグ状態を解除
		if (_masSeled == _masSeled0)
		{
			// 設置キャンセル(選んだのが今選んでるマスだった)
			AppSound.playSe(AppSound.SE_OFF);
			next(MODE.ready);								// 設置し直し
			return;
		}
		HideStsOfMas(null);									// HPとMPを非表示(以降の変更で、どこに表示すべきかわからなくなる)
		AppSound.playSe(AppSound.SE_BEHAVE);

		// The occupant must be read before moveChr. Afterwards both units would share the cell,
		// and getChrOfPos would return whichever comes first in array order.
		Chara chrm = getChrOfMas(_masSeled);				// もう片方のマスに立ってる見方を選択する
		moveChr(chr, _masSeled.PosX, _masSeled.PosY);		// ドラッグで動かそうとしてたマスにこのマスのキャラを出す
		chr.ReposMini(GetGroundPos2D(_masSeled));			// HP等の座標を調整
		if (chrm != null)
		{
			moveChr(chrm, _masSeled0.PosX, _masSeled0.PosY);	// のこり方のマスに、移動したマスのキャラを置く
			chrm.ReposMini(GetGroundPos2D(_masSeled0));		// HP等の座標を調整
		}
		// Returning to MODE.ready after 30 frames re-enables dragging and rebuilds the clickable
		// cells.
		wait(30);
		next(MODE.ready);
	}
	
	private void EndReady()
	{
		// The battle starts here. Placed allies are counted into the record, the placement is
		// written back to the deck, and allies are rebuilt from that deck without animation.
		// maxSpd is computed only after the rebuild so it sees the final units, and every unit's
		// turn counter is then started from it. A positive hosei on any unit selects the second
		// battle track.
		ClearReady();
		_wazas.KoteiHeight(true);
		_wazas.Interactable(true);
		
		for (int i = 0; i < chrs[0].Length; i ++)
		{
			Chara chr = chrs[0][i];
			if (chr == null) continue;
			if (!chr.isEnabled())  continue;
			
			// 図鑑に登録
			Save.IncSuuReki(chr.kind, 1);
		}
		DeckHanei();	// デッキを変更したマス目で設定
		HideInf2();
		ClearChrs(0);
		InitDeck(true);	// アニメーションしない
		maxSpd = MaxSpd();	// 素早さの最高値を算出
		
		// Units that play no part in isDai still have their counters initialised in the same pass.
		bool isDai = false;
		for (int k = 0; k < chrs.Length; k++)
		{
			for (int i = 0; i < chrs[k].Length; i++)
			{
				Chara chr = chrs[k][i];
				if(chr == null) continue;
				if (!chr.isEnabled())  continue;
				chr.InitZanTime(maxSpd);	// ZanTimeはCTのこと
				if (chr.hosei > 0) isDai = true;
			}
		}

		Save.SaveSceneBattle();

		next(MODE.turn);
		if (AppSound.instance != null) AppSound.instance.StartBgm(isDai ? AppSound.instance.BGM_MAIN2 : AppSound.instance.BGM_MAIN);
		// In a quest, allies standing on switched-off cells leave the battle before the first
		// turn, and the ally side's rest animation plays during a half-second wait.
		if (_noStg == -3)
		{
			RestChrs(0);
			StartRest(0, 0.5f);
			waitTime(0.5f);
		}
	}

	/// <summary>
	///「設置作業」関連のUIオブジェクトと背景色を非表示にする
	/// </summary>
	private void ClearReady()
	{
		StopSelMas();										// すべてのに升目対し次のアニメを止める ・選択されたマスを含め、点滅させず色も戻す・マス目のまわりの水色の光を透明化する
		HideMark();											// ターンしてるマーク(黒背景に青色回転マーク)を非表示
		EndDragMons();										// drops the ghost of a drag still in progress (start or deck switch mid-drag)
		StopBtns();											// ボタンを非表示
		updateHani();										// マスの色を変える処理
		MsgInit();											// テキスト非表示
		ActiveSts(false);									// ステータスのサブテキスト非表示
		_menuTgl.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Polled every frame in the manual waiting modes, so turning Auto on while the game waits for
	/// input makes the current unit act automatically.
	/// </summary>
	private void CheckTglAuto()
	{
		if (_tglAuto.isOn)
		{
			AutoAct(chrNow);
			AutoActOk(0);
			_passTurn = 0;
		}
	}

	/// <summary>
	/// 『HPが減らされる』演出
	/// </summary>
	private float DmgHp(Chara chr, int dmg, float delay)
	{
		// HP is changed immediately, and only the visuals are delayed by 0.4 + delay. The returned
		// 0.8 is the time a caller adds to its wait; for example, with delay 0.5 the damage number
		// appears at 0.9 seconds.
		chr.mons.AnimDmg(0.4f + delay, 0.4f);
		// ダメージを表示
		AnimDmg(chr, dmg, 0.4f + delay, 0.8f);
		// HPが減る演出
		int hpBefore = chr.hp;
		chr.addHp(-dmg);
		chr.AnimHp(hpBefore, chr.hp, 0.4f + delay, 0.8f);
		return 0.8f;
	}

	/// <summary>
	/// 『毒状態が解除される』演出
	/// </summary>
	private float KaijoSick(Chara chr, Data.SICK sick, float delay)
	{
		// The status is stopped at once, while its message and sound follow after the delay. The
		// caller adds the returned 0.2 to its running time.
		chr.SickStop(sick);
		SetMessage(Data.g("sckmsg", new string[]{ chr.getStsNmWithColor(), Data.SICK_MSG_END[(int)sick] }), delay);
		AppSound.playSe(AppSound.SE_KAIJO, delay);
		return 0.2f;
	}

	/// <summary>
	/// 『やられてしまう』演出
	/// </summary>
	private float DieChr(Chara chr, float delay)
	{
		// The stat passed to Save.IncSuuReki is 2 for an enemy and 3 for an ally, against 1
		// recorded at placement. Setting masX to -1 removes the unit from every coordinate lookup.
		SetMessage(Data.g("dftd", new string[]{ chr.getStsNmWithColor() }), delay);
		Save.IncSuuReki(chr.kind, chr.IsEne() ? 2 : 3);
		updateHani();
		chr.masX = -1;
		chr.mons.AnimDie(delay, 0.6f);		// モンスター非表示への移動アニメーション
		return 0.5f;
	}

	public void ConfEnd()
	{
		// isConfEnd stops Update from opening another dialog on repeated back-key presses until
		// this one is cancelled.
		isConfEnd = true;
		_blockSelMas = true;
		AlertViewController.Show(Data.g("cnf", new string[0]), Data.g("cnfend"), new AlertViewOptions() {
			cancelButtonTitle = Data.g("iie"),
			cancelButtonDelegate = () => {
				isConfEnd = false;
				_blockSelMas = false;
			},
			okButtonTitle = Data.g("yes"),
			okButtonDelegate = () => {
				if (Util.DBG) Debug.LogError("Main CAN'T EXIT BECAUSE EDITOR");
				Application.Quit();
			}
		});
	}

	/// <summary>
	/// バトルのモードごとの処理
	/// </summary>
	private void Update()
	{
		// The message queue advances before the wait checks, so text keeps typing during pauses;
		// the back key is likewise handled before any wait.
		MsgUpdate();
		if (!isConfEnd && Application.platform == RuntimePlatform.Android
			&& Input.GetKeyDown(KeyCode.Escape))
		{
			ConfEnd();
			return;
		}
		Save.MsgIfErr();
		// ---
		if (_cntWait > 0)
		{
			_cntWait--;
			return;
		}
		if (_tmWait0 > 0)
		{
			_tmWait0 -= Time.deltaTime;
			return;
		}
		float tm = 0;
		switch (_mode)
		{
			case MODE.load:
				break;
			case MODE.ready:
				// Runs each time placement returns here, at start, after a drop or after a cancel,
				// rebuilding the clickable ally cells and allowing a new drag.
				StartSelMas(0, MODE.ready2);		// 見方のいるマスをクリック可能にして遷移
				_wazas.KoteiHeight(false);
				_wazas.Interactable(false);
				IsDraggable = true;
				next(MODE.ready1);
				break;
			case MODE.ready1:
				break;
			case MODE.ready2:
				Ready2();
				break;
			case MODE.ready3:
				break;
			case MODE.ready4:
				Ready4();
				break;
			case MODE.readyEnd:
				EndReady();
				break;
			// ---------------------------------------- バトル開始
			case MODE.turn:
				// GetNextChr may advance every unit's counter. The check then counts units in the
				// range of the acting unit's opponents; if none remain, the acting unit's side
				// wins.
				chrNow = GetNextChr();	// 動かすキャラが見方かエネミーかを判定
				if (getSuuZan(!chrNow.IsEne()) == 0)	// キャラが見方かエネミーのどちらかは、見方とエネミーの人数がそれぞれが0人になったら終了する
				{
					var winner = chrNow.IsEne() ? Data.g("entmnm") : Data.g("mytmnm");
					SetMessage(Data.g("iswin", new string[]{ Chara.GetStrWithColor(winner, chrNow.IsEne()) }));
					if (AppSound.instance != null) AppSound.instance.StopBgm();
					if (_noStg == -2)
					{
						// --- サバイバルが終了した ---
						if (!chrNow.IsEne())
						{
							AppSound.playSe(AppSound.ME_WIN);
							// --- 勝ったとき ---
							string msg;
							string prize = null;
							// The round counter stops at Data.MAX_SURV. Beating the area's best
							// streak updates it and sets flag 2 + _area. Passing survSumis pays
							// 500, any other win pays 100, and the bonus dialog is shown after the
							// result dialog.
							if (Save.survNow < Data.MAX_SURV)
							{
								Save.survNow++;
							}
							bool isRecRen = false;
							if (Save.survNow > Save.survs[_area])
							{
								Save.survs[_area] = Save.survNow;
								msg = Data.g("isnwrc", Save.StrRen(Save.survNow));
								Save.flgs[2 + _area] = true;
								isRecRen = true;
							}
							else
							{
								msg = Data.g("isren", Save.StrRen(Save.survNow));
								if (Save.survNow < Save.survs[_area])
								{
									msg += "\n" + Data.g("bstrc") + Save.StrRen(Save.survs[_area]);
								}
								else
								{
									msg += "\n" + Data.g("bstti");
								}
							}
							string subj1;
							if (Save.survNow > Save.survSumis[_area])
							{
                                Save.survSumis[_area] = Save.survNow;
								Save.Capital += 500;
								prize = Data.g("cpgt", 500 + "");
								subj1 = Data.g("nwrcbns");
								if (!isRecRen)
								{
									prize += "\n" + Data.g("nwrcrcv");
								}
							}
							else
							{
								Save.Capital += 100;
								prize = Data.g("cpgt", 100 + "");
								subj1 = Data.g("renbns");
							}
							Save.SaveDt();
							// MODE.neutral idles Update while the dialog is open; only the last OK
							// button moves on to endWin.
							next(MODE.neutral);
							AlertViewController.Show(Data.g("win"), msg, new AlertViewOptions() {
								cancelButtonTitle = null,
								okButtonTitle = "OK",
								okButtonDelegate = () => {
									if (prize != null)
									{
										AppSound.playSe(AppSound.SE_HAKKEN);
										AlertViewController.Show(subj1, prize, new AlertViewOptions() {
											cancelButtonTitle = null,
											okButtonTitle = "OK",
											okButtonDelegate = () => {
												next(MODE.endWin);
											}
										});
									}
									else
									{
										next(MODE.endWin);
									}
								}
							});
						}
						else
						{
							EndSurv();
							next(MODE.endLose);
						}
					}
					else if (_noStg == -3)
					{
						// --- クエストが終了した ---
						if (!chrNow.IsEne())
						{
							// --- 勝ったとき ---
							AppSound.playSe(AppSound.ME_WIN);
							string msg;
							string prize = null;
							Data.QINF inf = Save.NowQuestInf();
							// The round counter rises only up to the quest's round count. Reaching
							// it clears the quest, and the prize from Save.GetPrize is added to
							// Capital before saving.
							msg = Data.g("winqststg", inf.nm, (Save.qround + 1) + "");
							int sui = inf.suuRound;
							if (Save.qround < sui)
							{
								Save.qround++;
							}
							if (Save.qround >= sui)
							{
								msg += "\n" + Data.g("winqst");
								int cp = Save.GetPrize(inf.cp, Save.NowQuest().suuClr);
								msg += "\n" + Data.g("bns", new string[]{ Data.g("cpgt", cp + "")});
								Save.Capital += cp;
								Save.WinQuest(Save.qno);
							}
							Save.SaveDt();
							next(MODE.neutral);
							AlertViewController.Show(Data.g("win"), msg, new AlertViewOptions() {
								cancelButtonTitle = null,
								okButtonTitle = "OK",
								okButtonDelegate = () => {
									next(MODE.endWin);
								}
							});
						}
						else
						{
							EndQuest();
							next(MODE.endLose);
						}
					}
					else
					{
						// --- エリアバトルのワンマッチが終了した ---
						if (!chrNow.IsEne())
						{
							// --- 勝ったとき ---
							AppSound.playSe(AppSound.ME_WIN);
							// Every win pays the stage prize, and suuWin is capped at
							// Save.MAX_SUU_WIN. Only the first bonus branch whose condition holds
							// applies. All but the item branch require a first win, and an item of
							// type 0 is given on every win.
							int cpPrize = Save.GetDbgPrize(_area, _noStg);
							SetMessage(Data.g("cpgt", cpPrize + ""));
							Save.Capital += cpPrize;
							if (Save.areas[_area][_noStg].suuWin < Save.MAX_SUU_WIN)
							{
								Save.areas[_area][_noStg].suuWin++;
							}
							Sprite spr = null;
							float himg = 0;
							Data.StgInf sinf = Data.GetStgInf(_area, _noStg);
							string msgBns = null;
							bool isFirst = Save.areas[_area][_noStg].suuWin == 1;
							if (sinf.Area >= 0 && isFirst)
							{
								Save.activeAreas[sinf.Area] = true;
								msgBns = Data.g("gtbns0", Data.AREA_NM[sinf.Area]);
								spr = Data.BgSpr(Data.AREA_BG[sinf.Area]);
								himg = 100;
							}
							else if (sinf.Deck && isFirst)
							{
								int deckNo = Save.IncDeck();
								msgBns = Data.g("gtbns1", deckNo + "");
							}
							else if (sinf.Cp > 0 && isFirst)
							{
								Save.Capital += sinf.Cp;
								msgBns = Data.g("gtbns2", sinf.Cp + "");
								spr = Data.GetSprItm("kinkai_02");
							}
							else if (sinf.Itm != 0)
							{
								int ixItm = Save.IxItm(sinf.Itm);
								Data.ItmInf itmInf = Data.getItmInf(ixItm);
								spr = Data.GetSprItm(itmInf.img);
								if (itmInf.type == 0)
								{
									Save.IncItm(ixItm);
									msgBns = Data.g("gtbns3", itmInf.nm);
								}
								else if (isFirst)
								{
									Save.IncItm(ixItm);
									msgBns = Data.g("gtbns3", itmInf.nm);
									msgBns += "\n" + Data.g("gtbns3ex", Data.KEITOU_NAME[Data.GetIxKeiByItm(sinf.Itm)]);
								}
							}
							else if (sinf.Mons >= 0 && isFirst)
							{
								Save.RekiChara rc = Save.GetRekiChr(sinf.Mons);
								rc.asrt = 1;
								Save.SetRekiChr(sinf.Mons, rc);
								Data.ChrInf chr = Data.getChrInf(sinf.Mons);
								msgBns = Data.g("gtbns4", chr.nm);
								spr = Monster.GetSprMons(chr.img);
							}
							else if (sinf.SuuStock > 0 && isFirst)
							{
								Save.SuuStock += sinf.SuuStock;
								msgBns = Data.g("gtbns5", sinf.SuuStock + "");
								if (sinf.SuuStock == 1 && Save.SuuStockCanAdd < Save.MAX_STOCK_ADD) Save.SuuStockCanAdd++;
							}
							if (msgBns != null)
							{
								SetMessage(msgBns);
							}
							// --- エリアクリアか ---
							_flgComplete = false;
							// The area counts as complete on the first win of its last stage. This
							// adds one stock and issues every pending quest whose map is this
							// area.
							Save.MakeSuuStgClr();
							if (Save.areas[_area][_noStg].suuWin == 1 && _noStg == Data.GetSuuStg(_area) - 1)
							{
								_flgComplete = true;
								Save.SuuStock ++;
								// Clearing an area issues the quests set in it (QINF.map).
								for (int q = 0; q < Save.quests.Count; q++)
								{
									if (Save.StsQuestRest(q) && Save.QuestInf(Save.quests[q]).map == _area) Save.HasseiQuest(q);
								}
							}
							SaveAreaWait();
							Save.SaveDt();
							next(MODE.neutral);
							AlertViewController.Show(Data.g("win", new string[0]), Data.g("cpgt", cpPrize + ""), new AlertViewOptions() {
								cancelButtonTitle = null,
								okButtonTitle = "OK",
								okButtonDelegate = () => {
									if (msgBns != null)
									{
										AppSound.playSe(AppSound.SE_HAKKEN);
										AlertViewController.Show(Data.g("mrbns"), msgBns, new AlertViewOptions() {
											spr = spr,
											himg = himg,
											cancelButtonTitle = null,
											okButtonTitle = "OK",
											okButtonDelegate = () => {
												next(MODE.endWin);
											}
										});
									}
									else
									{
										next(MODE.endWin);
									}
								}
							});
						}
						else
						{
							// A loss in an area stage only raises suuLose; the run state of
							// survival and quest is reset separately in their own branches.
							Save.areas[_area][_noStg].suuLose++;
							Save.SaveDt();
							next(MODE.endLose);
						}
					}
					// Applies after every outcome branch, so the end or neutral mode set above is
					// processed one second later.
					waitTime(1);
				}
				else
				{
					// ゲームオーバーではない場合
					string strEndFail = _noStg == -2 ? Data.g("endsvl") : _noStg == -3 ? Data.g("flsqst") : Data.g("drw");
					// The counter rises once per unit action, so a limit of 100 ends the battle
					// after 100 single actions, not 100 rounds.
					_suuTurn++;
					if (_suuTurn > _maxTurn)
					{
						Save.SaveDt();
						SetMessage(Data.g("drwex", new string[]{ _maxTurn + "", strEndFail }));
						if (AppSound.instance != null) AppSound.instance.StopBgm();
						waitTime(1);
						next(MODE.end);
					}
					else
					{
						PaintTurn();
						if (_tglAuto.isOn && _passTurn >= GetSuuZan())
						{
							Save.SaveDt();
							SetMessage(Data.g("drwex2", new string[]{ strEndFail }));
							if (AppSound.instance != null) AppSound.instance.StopBgm();
							waitTime(1);
							next(MODE.end);
						}
						else
						{
							ViewMark(chrNow);											// (見方とエネミーの動く順番がわかるように)手番のマスにマークを表示
							DarkAllChr(chrNow.IsEne() ? 1 : 0);							// 鮮明と不透明の二段階にして、選択されたキャラを鮮明にする
							BrightChr(chrNow);
							ViewSts(chrNow);											// ステータス(左上のHPとか)を表示
							tm = 0;
							// Each status with turns left either expires, with a message, or takes
							// effect. Fire deals 3 plus the inflicting unit's lv, for example 3 +
							// 7 = 10. Poison deals 2, and any other status only adds half a
							// second. tm accumulates so messages and damage play in sequence, and
							// the loop stops once the unit is no longer enabled.
							for (int i = 0, ii = Data.SICK_SUU; i < ii; i ++)
							{
								int turn = chrNow.SickTurn(i);
								if (turn <= 0) continue;
								Data.SICK sick = Data.Ix2Sick(i);
								if (chrNow.SickUpdate(i))
								{
									tm += KaijoSick(chrNow, sick, tm);
								}
								else
								{
									SetMessage(Data.g("sckmsg", new string[]{ chrNow.getStsNmWithColor(), Data.SICK_MSG_UPD[i] }), tm);
									switch (sick)
									{
										case Data.SICK.fire:
											AppSound.playSe(AppSound.SE_ATTACK);
											Util.Log("Main sick.fire aite=" + chrNow.SickAite(i).getStsNm() + " LV=" + chrNow.SickAite(i).lv);
											int dmg = 3 + chrNow.SickAite(i).lv;
											tm += DmgHp(chrNow, dmg, tm);
											break;
										default:
											AppSound.playSe(AppSound.SE_SICK);
											tm += 0.5f;
											break;
										case Data.SICK.doku:
											AppSound.playSe(AppSound.SE_ATTACK);
											tm += DmgHp(chrNow, 2, tm);
											break;
									}
									if (!chrNow.isEnabled()) break;
								}
							}
							if (!chrNow.isEnabled())
							{
								AppSound.playSe(AppSound.SE_ERASE, tm);
								tm += DieChr(chrNow, tm);
							}
							// Defeat by status damage is animated before the wait; turn_phase then
							// skips the defeated unit's action.
							waitTime(tm);
							next(MODE.turn_phase);
						}
					}
				}
				break;
			// ---------------------------------------- マスをクリックさせる前の処理
			case MODE.turn_phase:
				// A defeated unit, or one with ice, ends its turn without acting. A unit with wind
				// still acts but gains no CP.
				if (!chrNow.isEnabled() || chrNow.IsSick(Data.SICK.ice))
				{
					chrNow.mini.HideHp();
					EndTurn();
					break;
				}
				if (!chrNow.IsSick(Data.SICK.wind))
				{
					chrNow.incCp();
					ViewSts(chrNow);										// ステータス(左上のHPとか)を再表示
				}
				ActiveSts(true);											// ステータス(HPやLV)を表示
				// Enemies always choose automatically, and allies do too when Auto is on;
				// otherwise move cells and the command menu are shown and the game waits for
				// input.
				if (_tglAuto.isOn || chrNow.IsEne())
				{
					AutoAct(chrNow);
					AutoActOk(0.5f);
				}
				else
				{
					StartSelMasMove(chrNow, MODE.turn_wait2);				// 移動可能なマスのみクリック可能、クリック終わったら次のモード
					if (!chrNow.IsEne())
					{
						ViewWaza(chrNow);									// 見方のキャラのみコマンドのボタンを表示
					}
					ViewMenu();												// パスなどのボタンを表示
					next(MODE.turn_wait);									// 技を選ぶ前の状態
				}
				break;
			// ---------------------------------------- 手動操作系
			case MODE.turn_wait:
				CheckTglAuto();
				break;
			case MODE.turn_wait2:
				StopSelMas();							// すべてのに升目対し次のアニメを止める ・選択されたマスを含め、点滅させず色も戻す・マス目のまわりの水色の光を透明化する
				// Reached through SelMas after a move cell is clicked; the chosen cell becomes the
				// move target.
				_autoToX = _masSeled.PosX;				// 選択された移動可能なマス
				_autoToY = _masSeled.PosY;
				kindAct = Act.move;
				AutoActOk(0);
				break;
			case MODE.turn_waitAtk:
				CheckTglAuto();
				break;
			case MODE.turn_waitAtk2:
			{
				// 技ボタンが押されました
				kindWaza = chrNow.GetWaza(_wazas.GetNowWaza());
				// The skill comes from the slot currently selected in _wazas. If the unit cannot
				// pay, an alert appears, and its OK button offers the same targets again.
				// Meanwhile the mode returns to turn_waitAtk, so a click before OK queues nothing.
				if (Data.getWazaInf(kindWaza).mp > chrNow.cp)
				{
					// MP不足
					_blockSelMas = true;
					AlertViewController.Show(Data.g("nemp", new string[] { "MP" }), Data.g("nempex", new string[] { "MP" }), new AlertViewOptions() {
						cancelButtonTitle = null,
						okButtonTitle = "OK",
						okButtonDelegate = () => {
							_blockSelMas = false;
							StartSelMasAtk(chrNow, _wazas.GetNowWaza(), MODE.turn_waitAtk2);		// 選んだ技に対応する攻撃範囲を表示モードに変更
						}
					});
					next(MODE.turn_waitAtk);
					break;
				}
				// 攻撃できない場所を選ばれた
				if (!SetAiteMass(_masSeled))
				{
					_blockSelMas = true;
					AlertViewController.Show(Data.g("tgtng", new string[0]), Data.g("tgtngex", new string[0]), new AlertViewOptions() {
						cancelButtonTitle = null,
						okButtonTitle = "OK",
						okButtonDelegate = () => {
							_blockSelMas = false;
							StartSelMasAtk(chrNow, _wazas.GetNowWaza(), MODE.turn_waitAtk2);		// 選んだ技に対応する攻撃範囲を表示モードに変更
						}
					});
					next(MODE.turn_waitAtk);
					break;
				}
				// SetAiteMass above needs _listAiteMass, so it must run before StopSelMas clears
				// the list.
				StopSelMas();		// すべてのに升目対し次のアニメを止める ・選択されたマスを含め、点滅させず色も戻す・マス目のまわりの水色の光を透明化する
				kindAct = Act.atk;
				AutoActOk(0);
				break;
			}
			// ---------------------------------------- 行動確定
			case MODE.act:
				// ManualOk clears the manual controls on both manual and automatic paths before
				// the action plays out.
				HideSts();
				ManualOk();
				tm = 0;
				switch (kindAct)
				{
					// ---------------------------------------- 攻撃演出
					case Act.atk:
						{
							_passTurn = 0;
							float tmOfsWaza = 0;
							// Attack timing starts at 1.5 seconds. It grows by 2 for a type 3
							// skill with animations on, by 0.1 per target cell, and by another 0.1
							// or more per unit hit; the sound and type 3 blast run only when
							// AppSound.instance exists.
							tm = 1.5f;
							Data.WazaInf info = Data.getWazaInf(kindWaza);
							if(AppSound.instance != null) {
								switch(info.type)
								{
									case 3:
										{
											float x;
											float y;
											if (chrNow.IsEne())
											{
												// The blast is centred midway between the opposing
												// side's front column and its outer column, on the
												// middle row.
												x = (_mass[haniLeft][1].X + _mass[5][1].X) / 2f;
												y = (_mass[haniLeft][1].Y + _mass[5][1].Y) / 2f;
											}
											else
											{
												x = (_mass[0][1].X + _mass[haniRight][1].X) / 2f;
												y = (_mass[0][1].Y + _mass[haniRight][1].Y) / 2f;
											}
											if(Save.AriAnmWaza)
											{
												StartAnimEffect(Effect.parentBaku, x, y, 0f, 3.5f);
												tmOfsWaza = 2f;
												tm += tmOfsWaza;
											}
											AppSound.playSe(AppSound.SE_FIRE);
										}
										break;
									default:
										AppSound.playSe(AppSound.SE_ATTACK);
										break;
								}
							}
							// ---
							chrNow.addCp(-info.mp);
							// The message follows 0.4 seconds later, matching the start of the hit
							// animations.
							SetMessage(Data.g("wzof", new string[]{ chrNow.getStsNmWithColor(), info.nm }), 0.4f);
							chrNow.mons.AnimAct(0, 0.4f);
							for (int i = 0; i < aiteMass.Length; i++)
							{
								// Hits are staggered by 0.1 seconds per cell; for example, the
								// third cell is hit at tmOfsWaza + 0.2.
								float ofsat = tmOfsWaza + i * 0.1f;
								int px = (int)aiteMass[i].x;								// 射線の先
								if (px < 0) break;
								int py = (int)aiteMass[i].y;
								Mas mas = _mass[px][py];
								ViewTarget(px, py);
								if(Save.AriAnmWaza)
								{
									AnimEffectAtk(mas.X,mas.Y, 0.2f + ofsat, 0.5f);
								}
								tm += 0.1f;
								Chara chr = getChrOfPos(px, py);						// 射線の先にいる見方かエネミー
								if (chr != null)
								{
									const int BAIRITSU = 1;
									int dmg = getDamage(chrNow, info, chr) * BAIRITSU;
									DmgHp(chr, dmg, ofsat);								// 『HPが減らされる』演出
									// A hit unit gains CP in proportion to the share of max HP it
									// lost. For example, 6 damage against 30 max HP with 20 max CP
									// gives floor(20 × 0.2) = 4.
									float ritsu = (float)dmg / (float)chr.getStsMhp();
									chr.addCp(Mathf.FloorToInt(chr.getStsMcp() * ritsu));	// ダメージを受けた相手はCPがチャージされる

									// 毒状態
									if (chr.isEnabled() && info.zoku != Data.ZOKU.none)
									{
										Data.SICK sick = Data.Zoku2Sick(info.zoku);
										int ixSick = (int)sick;
										// A status needs an attribute that maps to a status,
										// damage above zero, and a random roll not above
										// Data.SICK_PER for that status.
										if (sick != Data.SICK.none && dmg > 0 && UnityEngine.Random.Range(0, 100) <= Data.SICK_PER[ixSick])
										{
											// yami is not applied once defence is already at or
											// below zero, and plnt not once speed is.
											if (sick == Data.SICK.yami && chr.getStsDef(true) <= 0 || sick == Data.SICK.plnt && chr.getStsSpd(true) <= 0)
											{
												// やりきれぬ
											}
											else
											{
												WaitStartSick(chr, sick, ofsat);						// 遅延して状態異常が始まる
												SetMessage("  " + Data.g("sckmsg", new string[] { chr.getStsNmWithColor(), Data.SICK_MSG_START[ixSick] }), tm);		// 状態ステータスの名前とコメントをテキスト表示する
												AppSound.playSe(AppSound.SE_SICK_START, ofsat);
												if (sick == Data.SICK.water)
												{
													// water empties CP at once, and plnt restarts the
													// turn counter from maxSpd; both happen immediately,
													// while the status itself starts after the hit
													// delay.
													chr.cp = 0;
												}
												if (sick == Data.SICK.plnt)
												{
													chr.InitZanTime(maxSpd);
												}
											}
										}
										// An attribute hit also cures the status that
										// Data.KaijoSick pairs with it, whether or not a new
										// status was applied.
										Data.SICK sickKaijo = Data.KaijoSick(sick);
										if (sickKaijo != Data.SICK.none && chr.IsSick(sickKaijo))
										{
											tm += KaijoSick(chr, sickKaijo, ofsat);						// 『毒状態が解除される』演出
										}
									}
									tm += 0.1f;
								}
							}
							waitTime(tm);
						}
						break;
					// ---------------------------------------- 移動演出
					case Act.move:
						// Moving resets the pass streak like an attack does. The mark follows the
						// unit, and the step holds for 50 frames.
						_passTurn = 0;
						moveChr(chrNow, _autoToX, _autoToY);
						SetMessage(Data.g("mvof", new string[]{ chrNow.getStsNmWithColor() }));
						ViewMark(chrNow);
						wait(50);
						break;
					// ---------------------------------------- 待機演出
					default:
						// Only passes build the streak that MODE.turn compares with the living
						// unit count when Auto is on.
						_passTurn ++;															// 連続パス回数
						SetMessage(Data.g("psof", new string[]{ chrNow.getStsNmWithColor() }));
						wait(20);
						break;
				}
				next(MODE.act_result);
				break;
			// ---------------------------------------- 行動終了
			case MODE.act_result:
				// Type 2 lookups include disabled units, so units defeated during this action are
				// still found on their cells.
				HideMark();
				switch (kindAct)
				{
					case Act.atk:
						{
							tm = 0.1f;
							bool se = false;
							for (int i = 0; i < aiteMass.Length; i++)
							{
								int px = (int)aiteMass[i].x;								// 射線の先
								if (px < 0) break;
								int py = (int)aiteMass[i].y;
								HideTarget(px, py);
								Chara chr = getChrOfPos(px, py, 2);
								if (chr != null)
								{
									if (!chr.isEnabled())						// やられてしまう演出
									{
										DieChr(chr, 0);
										tm = 0.7f;
										// No experience is awarded in a quest with a level
										// condition. Otherwise each defeat adds GetExp to the
										// attacker, unless GetExpNext is negative.
										if (_noStg != -3 || !Save.NowQuestInf().isJknLv())
										{
											if (chrNow.GetExpNext() >= 0)
											{
												int ex = GetExp(chrNow, chr);
												chrNow.ex += ex;
												SetMessage(Data.g("gtexp", new string[] { chrNow.getStsNmWithColor(), ex + "" }), 0);
											}
										}
										se = true;
									}
									else if (chr.IsSick(Data.SICK.water))
									{
										chr.SickStop(Data.SICK.water);
									}
									chr.mini.HideHp();
								}
							}
							waitTime(tm);
							if (se)
							{
								AppSound.playSe(AppSound.SE_ERASE);
							}
						}
						break;
					case Act.move:
						// The mini status moves to the position moveChr stored, after the move
						// animation has had its 50 frames.
						chrNow.ReposMini(chrNow.posMonsNext);
						break;
				}
				EndTurn();
				break;
			// ---------------------------------------- 戦闘終了
			case MODE.endWin:
				// --- 勝ったやつ
				if (_noStg == -2)
				{
					// Survival and a running quest offer next and end; a quest whose qno is no
					// longer non-negative offers only end.
					StartBtnR(_btnCenter0, Data.g("nxt", new string[0]));	// ボタン次はの表示
					StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
					next(MODE.endSurv);
				}
				else if (_noStg == -3)
				{
					if (Save.qno >= 0)
					{
						StartBtnR(_btnCenter0, Data.g("nxt", new string[0]));	// ボタン次はの表示
						StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
						next(MODE.endQuest);
					}
					else
					{
						StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
						next(MODE.endWait);
					}
				}
				else
				{
					// A completed area first shows its own dialog, idles in neutral, and comes
					// back here with the flag cleared.
					if (_flgComplete)
					{
						_flgComplete = false;
						string str = Data.g("clrlv1ex", new string[]{ Data.AREA_NM[_area] });
						if (Data.AREA2KEI[_area] != -1) str += "\n" + Data.g("svlrls", new string[0]);
						AlertViewController.Show(Data.g("clrlv1", new string[0]), str, new AlertViewOptions() {
							cancelButtonTitle = null,
							okButtonTitle = "OK",
							okButtonDelegate = () => {
								next(MODE.endWin);
							}
						});
						next(MODE.neutral);
					}
					else
					{
						// Before the last stage, _noStg is advanced so next loads the following
						// stage, and again appears after more than one win. On the last stage it
						// is advanced only alongside again, so that a replay's decrement lands
						// back on the same stage.
						if (_noStg < Data.GetSuuStg(_area) - 1)
						{
							if (Save.areas[_area][_noStg].suuWin > 1)
							{
								StartBtnR(_btnCenter2, Data.g("onemr", new string[0]));	// ボタン『もう一度』の表示
							}
							_noStg++;
							Save.SaveSceneBattle();
							StartBtnR(_btnCenter0, Data.g("nxt", new string[0]));	// ボタン次はの表示
							StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
						}
						else
						{
							if (Save.areas[_area][_noStg].suuWin > 1)
							{
								StartBtnR(_btnCenter2, Data.g("onemr", new string[0]));	// ボタン『もう一度』の表示
								_noStg ++;
							}
							StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
						}
						next(MODE.endWait);
					}
				}
				break;
			case MODE.endLose:
			case MODE.end:
				// --- 負けた ---
				if (_noStg < 0)
				{
					// A lost or drawn survival or quest run is reset and only end is offered; an
					// area stage offers retry and end.
					EndSurv();
					EndQuest();
					StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
				}
				else
				{
					StartBtnR(_btnCenter0, Data.g("rtry", new string[0]));	// ボタンリトライの表示
					StartBtnR(_btnCenter1, Data.g("end", new string[0]));	// ボタンおわりの表示
				}
				next(MODE.endWait);
				break;
		}
	}

	/// <summary>
	/// 戦闘開始後の行動選択操作を終える
	/// </summary>
	private void EndTurn()
	{
		// Each pass subtracts the current threshold and raises lv, stopping at Chara.LV_MAX. Each
		// level adds 0.3 seconds to the next animation and 20 frames to the wait; for example, two
		// level-ups give a 60-frame wait. The wait applies only if some level was gained.
		int lvPrev = chrNow.lv;
		float tm = 0;
		int wt = 20;
		while (chrNow.lv < Chara.LV_MAX && chrNow.ex >= chrNow.GetExpNext())
		{
			chrNow.ex -= chrNow.GetExpNext();
			chrNow.lv++;
			AnimLvup(chrNow, tm, 0.7f);
			tm += 0.3f;
			wt += 20;
		}
		if (chrNow.lv > lvPrev)
		{
			AppSound.playSe(AppSound.SE_LVUP);
			SetMessage(Data.g("lvup", new string[]{ chrNow.getStsNmWithColor(), chrNow.StrLv() }), tm);
			chrNow.ViewMini();
			wait(wt);
		}
		// The acting unit's counter restarts only after its action, so it re-enters the turn order
		// behind units with smaller counters.
		chrNow.InitZanTime(maxSpd);
		next(MODE.turn);
	}
	
	/// <summary>
	/// 引数関数後処理
	/// </summary>
	private void LateUpdate()
	{
		// The ghost is moved after Update's mode logic, so it follows the pointer on the same
		// frame.
		UpdateDrag();
		switch (_mode)
		{
			case MODE.ready3:
				// While ready3 waits for a drop, a press with no drag active selects the origin
				// cell. Ready4 treats that as cancelling the move.
				if (Input.GetMouseButtonDown(0))
				{
					if(!IsDrag)
					{
						if (Util.isMobile())
						{
							HideSelMas(_masDrag);
						}
						SelMas(_masSeled0);		// ドラッグ元のマスを選択
					}
				}
				break;
		}
	}
	
	public void Restart()
	{
		StopBtns();
		// The scene reload relies on the static fields for which stage or run to start.
		SceneManager.LoadScene("Battle");
	}
	
	private void BackToCamp()
	{
		SceneManager.LoadScene("camp");
	}

	/// <summary>
	/// エリアバトル開始時刻を記録
	/// </summary>
	private bool SaveAreaWait()
	{
		// Only area 0 records a timestamp. The return value tells the caller whether there is
		// something to save.
		if (_area == 0)
		{
			int now = Util.GetNowSec();
			Util.Log("Main#SaveAreaWait _area=" + _area + " last=" + Save.areaWaits[_area] + " now=" + now);
			Save.areaWaits[_area] = now;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 経験値の算出
	/// </summary>
	private int GetExp(Chara chr, Chara aite)
	{
		// The base is aite.lv × 100 / chr.lv in integer division, plus 3 for each point of the
		// target's base mhp above 15. For example, aite.lv 5, chr.lv 10 and mhp 20 give 50 + 15 =
		// 65.
		if (chr.GetExpNext() < 0) return 0;
		int ret = (aite.lv * 100) / chr.lv;
		Data.ChrInf inf = Data.getChrInf(aite.kind);
		int bonusHp = (inf.mhp - 15) * 3;
		if (bonusHp > 0) ret += bonusHp;
		Util.Log("Main#GetExp MHP=" + inf.mhp + " bonus=" + bonusHp + " ret=" + ret);
		return ret;
	}

	/// <summary>
	/// 指定されたキャラの明るさを変える
	/// </summary>
	/// <param name="chr">指定されたキャラ</param>
	/// <param name="val">明るさ</param>
	private void SetBrightnessChr(Chara chr, float val)
	{
		if (chr == null) return;
		if (!chr.isEnabled())  return;
		chr.mons.Alpha = val;
	}

	/// <summary>
	/// 見方とエネミーの指定されたグループの明るさをすべて変化
	/// </summary>
	/// <param name="val">透明度</param>
	private void SetBrightnessAllChr(float val, int type = 2)
	{
		// type 0 covers allies only, 1 enemies only, and 2 both; the inner loop relies on every
		// team array having MAX_SUU_MEMBER slots.
		for (int m = 0; m < chrs.Length; m++)
		{
			if (type == 0 && m == 1
				|| type == 1 && m == 0)
			{
				continue;
			}
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
				Chara chr = chrs[m][i];
				SetBrightnessChr(chr, val);
			}
		}
	}
	
	/// <summary>
	/// 見方とエネミーの指定されたグループを暗くする
	/// </summary>
	private void DarkAllChr(int type/*0=MyTm 1=EnemyTm*/)
	{
		// MODE.turn darkens only the acting unit's own side and then restores that one unit, so
		// the actor stands out from its teammates.
		SetBrightnessAllChr(0.3f, type);
	}

	/// <summary>
	/// 見方とエネミーの全キャラを明るく
	/// </summary>
	private void BrightAllChr()
	{
		SetBrightnessAllChr(1f);
	}

	/// <summary>
	/// 指定されたキャラを明るくする
	/// </summary>
	private void BrightChr(Chara chr)
	{
		SetBrightnessChr(chr, 1f);
	}

	/// <summary>
	/// 動かすキャラ
	/// </summary>
	/// <returns>見方かエネミーのキャラ</returns>
	private Chara GetNextChr()
	{
		// CT 残り時間が0以下のキャラがいたらそのキャラを返す
		for (int k = 0; k < chrs.Length; k++)
		{
			// A unit whose counter has already reached zero acts first, in array order, with
			// allies before enemies.
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
		  		Chara chr = chrs[k][i];
				if(chr == null) continue;
		  		if (!chr.isEnabled())  continue;
		  		if (chr.zanTime <= 0)
				{
					return chr;
				}
			}
		}
		// 残り時間最少のキャラまで時間を進め、そのキャラを返す
		int min = maxSpd;
		// Otherwise the smallest counter below maxSpd is found, with ties going to the earlier
		// unit. That amount is subtracted from every unit; for example, counters 7, 3 and 5 become
		// 4, 0 and 2, and the unit that had 3 acts.
		Chara minChr = null;
		for (int k = 0; k < chrs.Length; k++)
		{
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
		  		Chara chr = chrs[k][i];
				if(chr == null) continue;
		  		if (!chr.isEnabled())  continue;
		  		if (chr.zanTime < min)
				{
					min = chr.zanTime;
					minChr = chr;
				}
			}
		}
		for (int k = 0; k < chrs.Length; k++)
		{
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
		  		Chara chr = chrs[k][i];
				if(chr == null) continue;
		  		if (!chr.isEnabled())  continue;
		  		chr.zanTime -= min;
			}
		}
		Util.Log("Main#GetNextChr minChr=" + minChr);
		return minChr;
	}

	/// <summary>
	/// 素早さの最高値を取得
	/// </summary>
	private int MaxSpd()
	{
		int spd = 0;
		for (int k = 0; k < chrs.Length; k++)
		{
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
				Chara chr = chrs[k][i];
				if (chr == null) continue;
				if (!chr.isEnabled()) continue;
				int spdt = chr.getStsSpd(true);
				if (spdt > spd) spd = spdt;
			}
		}
		// For example, a highest speed of 12 gives 25.
		return (spd * 2) + 1;
	}

	/// <summary>
	/// 技の各マスX座標を返す
	/// </summary>
	private int[] getWazaMasX_back(Chara chr, Data.WazaInf inf)
	{
		int dist = inf.dist;
		int backOfs = 0;
		if (chr.IsEne())
		{
			return new int[] { chr.masX + dist      , chr.masX + dist + backOfs };
		}
		else
		{
			return new int[] { chr.masX - dist - backOfs, chr.masX - dist      };
		}
	}
	/// <summary>
	/// Enemies reach toward higher columns and allies toward lower ones; an ally in column 3 with
	/// dist 2 reaches column 1.
	/// </summary>
	private int getWazaMasX(Chara chr, Data.WazaInf inf)
	{
		int dist = inf.dist;
		return chr.masX + (chr.IsEne() ? dist : -dist );
	}

	/// <summary>
	/// 技Sの射線を示すマスを算出
	/// </summary>
	/// <returns>マスVector位置可変長配列</returns>
	/// <param name="chr">攻撃する見方かエネミーのキャラ</param>
	/// <param name="inf">技S</param>
	private Vector2[] getWazaMass(Chara chr, Data.WazaInf inf)
	{
		ArrayList list = new ArrayList();
		int dist = inf.dist;
		int wazaMasX = chr.masX + (chr.IsEne() ? dist : -dist );
		switch (inf.type)
		{
			// Row 0 only, from the reached column to the board edge; GetAiteMass reuses just the x
			// values for each of the three rows.
			case 1:	// horizontal
			{
				if(chr.IsEne())
				{
					for (int i = wazaMasX; i < 6; i++)
					{
						list.Add(new Vector2(i, 0));
					}
				}
				else
				{
					for (int i = wazaMasX; i >= 0; i--)
					{
						list.Add(new Vector2(i, 0));
					}
				}
				break;
			}
			// Every cell of the opposing side, from its front column outward.
			case 3:	// coverage
			{
				if(chr.IsEne())
				{
					for (int i = haniLeft; i < 6; i++)
					{
						for (int j = 0; j < 3; j++)
						{
							list.Add(new Vector2(i, j));
						}
					}
				}
				else
				{
					for (int i = haniRight; i >= 0; i--)
					{
						for (int j = 0; j < 3; j++)
						{
							list.Add(new Vector2(i, j));
						}
					}
				}
				break;
			}
			// The three rows of the reached column.
			default:
				for (int y = 0; y < 3; y++)
					list.Add(new Vector2(wazaMasX, y));
				break;
		}
		return (Vector2[])list.ToArray(typeof(Vector2));
	}

	/// <summary>
	/// 攻撃可能エリアレイアウトを変える
	/// </summary>
	private void updateHani()
	{
		// Each scan starts at the far edge and stops at the first column holding an enabled unit
		// of its side. The cells are then recoloured, and during placement the quest condition
		// display is refreshed.
		haniRight = 5;
		while (haniRight >= 0)
		{
			if (getSuuGrpHani(true, haniRight) > 0) break;
			haniRight --;
		}
		haniLeft = 0;
		while (haniLeft <= 5)
		{
			if (getSuuGrpHani(false, haniLeft) > 0) break;
			haniLeft ++;
		}
		ViewMass();
		if (_mode <= MODE.readyEnd)
		{
			PaintInf2CpKei();
		}
	}

	/// <summary>
	/// 攻撃可能エリア
	/// </summary>
	private void ViewMass()
	{
		// Cells that have rested keep their look. Cells flagged to rest start their half-second
		// rest animation after being coloured.
		for (int i = 0; i < _mass.Length; i++)
		{
			for (int j = 0; j < _mass[i].Length; j ++)
			{
				Mas mas = _mass[i][j];
				if (mas.IsRest()) continue;
				var rend = mas.GetComponent<Renderer>();
				// Columns up to haniRight use material 1, columns from haniLeft material 0, and
				// columns in between material 2.
				if (i <= haniRight)
				{
					rend.material = _matMass[1];
				}
				else if (i >= haniLeft)
				{
					rend.material = _matMass[0];
				}
				else
				{
					rend.material = _matMass[2];
				}
				if (mas.IsToRest()) {
					mas.AnimToRest(0.5f);
				}
			}
		}
	}
	
	private void HideMass()
	{
		for (int i = 0; i < _mass.Length; i++)
		{
			for (int j = 0; j < _mass[i].Length; j++)
			{
				Mas mas = _mass[i][j];
				if (mas.IsRest())
				{
					mas.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// 指定したマスの位置が見方の起点になるかどうか
	/// </summary>
	/// <returns><c>true</c> マスの位置が見方の起点になる</returns>
	/// <param name="masX">マスの横方向座標</param>
	/// <param name="isEne">見方：false エネミー：true</param>
	private bool isHaniPal(int masX, bool isEne)
	{
		// Enemies may stand left of haniLeft, and allies right of haniRight. For example, with
		// haniRight 1 and haniLeft 4, enemies may use columns 0–3 and allies columns 2–5.
		return isEne && masX >= 0 && masX < haniLeft
			|| !isEne && masX > haniRight && masX < 6;
	}
	
	/// <summary>
	/// 指定したマスの位置が相手側のエリアかどうか
	/// </summary>
	/// <returns><c>true</c> マスの位置が相手側のエリア</returns>
	/// <param name="masX">マスの横方向座標</param>
	/// <param name="isEne">見方：false エネミー：true</param>
	private bool isHaniEnemy(int masX, bool isEne)
	{
		// The mirror of isHaniPal. For an ally, a target column must lie left of haniLeft, and for
		// an enemy, right of haniRight; for example, haniLeft 3 lets allies target columns 0–2.
		return !isEne && masX >= 0 && masX < haniLeft
			|| isEne && masX > haniRight && masX < 6;
	}

	/// <summary>
	/// 一列の見方かエネミーの総数を数えて返す
	/// </summary>
	/// <returns>見方かエネミーの総数</returns>
	private int getSuuChrHani(int masX)
	{
		// Counts enabled units of either side in one column.
		int ret = 0;
		for (int i = 0; i < 3; i++)
		{
			Chara chr = getChrOfPos(masX, i);
			if (chr != null)
			{
				if (chr.isEnabled())
				{
					ret++;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 影響を受ける見方かエネミーを数える
	/// </summary>
	/// <param name="isEne">見方：false エネミー：true</param>
	/// <param name="masX">x座標のマス</param>
	private int getSuuGrpHani(bool isEne, int masX)
	{
		// Counts only enabled units of the given side in one column; updateHani uses it to find
		// each front.
		int ret = 0;
		for (int i = 0; i < 3; i++)
		{
			Chara chr = getChrOfPos(masX, i);
			if (chr != null)
			{
				if (chr.isEnabled() && chr.IsEne() == isEne)
				{
					ret ++;
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// 攻撃可能エリアの見方かエネミーを数える
	/// </summary>
	/// <param name="isEne">見方：false エネミー：true</param>
	private int getSuuZan(bool isEne)
	{
		// Counts enabled units of either side in the given side's columns: enemies 0 through
		// haniRight, allies haniLeft through 5. It is zero when that side has no column left,
		// since haniRight -1 or haniLeft 6 leaves the loop empty.
		int ret = 0;
		int ixGrphaniFrom = isEne ? 0 : haniLeft;
		int ixGrphaniTo = isEne ? haniRight : 5;
		for (int i = ixGrphaniFrom; i <= ixGrphaniTo; i ++)
		{
			ret += getSuuChrHani(i);
		}
		return ret;
	}
	
	/// <summary>
	/// 存在する見方かエネミーを数える
	/// </summary>
	private int GetSuuZan()
	{
		// Counts every enabled unit of both sides, regardless of where it stands.
		int ret = 0;
		for (int k = 0; k < chrs.Length; k++)
		{
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
				Chara chr = chrs[k][i];
				if(chr == null) continue;
				if (!chr.isEnabled())  continue;
				ret ++;
			}
		}
		return ret;
	}

	/// <summary>
	/// 指定チームの全キャラを退却させる
	/// </summary>
	private void EscapeAll(int team)
	{
		// Setting hp to 0 and masX to -1 removes each unit from lookups. updateHani then moves the
		// fronts, which is what lets the next turn decide the result.
		for (int i = 0; i < MAX_SUU_MEMBER; i ++)
		{
			Chara chr = chrs[team][i];
			if(chr == null) continue;
			if (!chr.isEnabled())  continue;
			chr.masX = -1;
			chr.hp = 0;
			chr.mons.AnimDie(0, 0.6f);
		}
		updateHani();
	}

	/// <summary>
	/// 指定したマスの位置にいる見方かエネミーのキャラを取得
	/// </summary>
	/// <returns>見方かエネミーのキャラ</returns>
	/// <param name="masX">横ライン</param>
	/// <param name="masY">列№</param>
	/// <param name="type">種類 0=Active 1=NonActive 2=Both</param>
	private Chara getChrOfPos(int masX, int masY, int type = 0/*0=Active 1=NonActive 2=Both*/)
	{
		// Returns the first match in array order; type 0 matches only enabled units, 1 only
		// disabled ones, and 2 both.
		for (int k = 0; k < chrs.Length; k++)
		{
			for (int i = 0; i < MAX_SUU_MEMBER; i++)
			{
				Chara chr = chrs[k][i];
				if(chr == null) continue;
				if (type == 0 && !chr.isEnabled())  continue;
				if (type == 1 && chr.isEnabled())  continue;
				if (chr.masX == masX && chr.masY == masY)
				{
					return chr;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 指定したマスの位置にいる見方かエネミーのキャラを取得
	/// </summary>
	/// <returns>見方かエネミーのキャラ</returns>
	/// <param name="mas">升目</param>
	private Chara getChrOfMas(Mas mas, int type = 0/*0=Active 1=NonActive 2=Both*/ )
	{
		return getChrOfPos(mas.PosX, mas.PosY, type);
	}

	/// <summary>
	/// HPが減る計算
	/// </summary>
	private int getDamage(Chara chrNow, Data.WazaInf waza, Chara chrSel)
	{
		// A -100 percent change cancels the hit entirely. Otherwise attack plus skill power is
		// adjusted by the percentage.
		int zoubunPar = getZoubunPar(chrNow, waza, chrSel);
		if (zoubunPar <= -100) return 0;
		int ret = chrNow.getStsAtk(false) + waza.atk;
		if (zoubunPar != 0)
		{
			ret += Mathf.FloorToInt(ret * zoubunPar / 100);
		}
		// Physical hits subtract defence but never go below 1; for example, 15 against defence 12
		// gives 3.
		if(waza.butsuri)//物理技
		{
			ret -= chrSel.getStsDef(false);
			if (ret <= 0) ret = 1;
		}
		// sei halves the result by shifting right, so 3 becomes 1.
		if(chrNow.IsSick(Data.SICK.sei)) //聖域の効果半減
		{
			ret >>= 1;
		}
		return ret;
	}

	/// <summary>
	/// 属性によるダメージ増減率(%)を返す
	/// </summary>
	private int getZoubunPar(Chara chrNow, Data.WazaInf waza, Chara chrSel)
	{
		// The only change produced is -100 when the skill's attribute equals the target's; every
		// other case returns 0.
		int ret = 0;

		if (waza.zoku != Data.ZOKU.none)
		{
			// 技の属性と相手の属性が同じだったら無効
			if (waza.zoku == chrSel.getStsZoku()) ret = -100;
		}

		return ret;
	}

	/// <summary>
	/// 手動操作を終える
	/// </summary>
	private void ManualOk()
	{
		// Clears every trace of manual input: highlights, skill list, menu, dimming and mini
		// stats.
		StopSelMas();
		HideWaza();
		HideMenu();
		BrightAllChr();
		ActiveSts(false);
	}

	/// <summary>
	/// エネミーのターンは、判断して必要に応じて行動
	/// </summary>
	private void AutoAct(Chara chr)
	{
		// An attack is chosen if any skill can hit something, otherwise a move toward a target,
		// otherwise a pass.
		kindAct = Act.pass;
		kindWaza = autoAttack(chr);
		if (kindWaza >= 0)
		{
			kindAct = Act.atk;
		}
		else if (autoMove(chr))
		{
			kindAct = Act.move;
		}
	}

	private void AutoActOk(float tm = 0.5f/*強制思考時間 短くすると　それだけ行動するまで速い*/)
	{
		// The delay before MODE.act gives enemies a visible thinking time; manual actions pass 0.
		waitTime(tm);
		next(MODE.act);
		AppSound.playSe(AppSound.SE_BEHAVE);
	}

	/// <summary>
	/// 攻撃判定
	/// </summary>
	/// <returns>技の種類、なければ-1</returns>
	private int autoAttack(Chara chrNow)
	{
		// 見方・エネミー問わず利用
		// - ダメージ
		int dmg = -999;
		// - 使用する技No.
		int wazaKind = -1;

		// Only learned skills the unit can pay for are tried, and every target group of each skill
		// is scored.
		for (int i = 0; i < 4; i++)
		{
			int wazaMi = chrNow.GetWaza(i);
			if (wazaMi < 0) continue;									// 覚えてない技なら
			Data.WazaInf waza = Data.getWazaInf(wazaMi);
			if (waza.mp > chrNow.cp) continue;
			ArrayList masAgoList = GetAiteMass(chrNow, waza);			// ここに攻撃可能なマスが入る
			for (int j = 0; j < masAgoList.Count; j++)					// 「攻撃可能なマス」を使ってAIの挙動を分ける
			{
				int dmgs = 0;											// - 受けるダメージの合計
				int dmgd = 0;											// - 倒せる予定数
				Vector2[] targetMass = new Vector2[((Mas[])masAgoList[j]).Length];
				for (int k0 = 0; k0 < targetMass.Length; k0++)
				{
					targetMass[k0] = new Vector2(-1, -1);
				}
				var cnt = 0;
				foreach(Mas mas in (Mas[])masAgoList[j])
				{
					if (mas == null) break;
					targetMass[cnt] = new Vector2(mas.PosX, mas.PosY);
					Chara chr = getChrOfMas(mas);
					if (chr != null)
					{
						int dmgt = getDamage(chrNow, waza, chr);		// - 相手が受けるダメージの予測
						// Enemies count only the first positive predicted damage in a group, while
						// allies sum every target's damage.
						if (!chrNow.IsEne() || dmgs == 0)
						{
							dmgs += dmgt;
						}
						if (chr.hp <= dmgt)
						{
							dmgd ++;
						}
					}
					cnt++;
				}
				// Enemy scores are a random 1 to 8, so an enemy's choice among groups that can hit
				// is random. Ally scores are total damage times one plus predicted defeats; for
				// example, 12 damage that defeats one unit scores 24. Ties keep the earlier
				// candidate.
				if (dmgs > 0)
				{
					int dmgWk = dmgs;									// 攻撃したほうがいいかどうか判定するための基準
					if (chrNow.IsEne())
					{
						dmgWk = UnityEngine.Random.Range(1, 9);
					}
					else if (dmgd > 0)
					{
						dmgWk += dmgWk * dmgd;
					}
					if (dmgWk > dmg)
					{
						dmg = dmgWk;
						wazaKind = wazaMi;
						aiteMass = targetMass;
					}
				}
			}
		}
		if (wazaKind >= 0)
		{
			return wazaKind;
		}
		return -1;
	}

	/// <summary>
	/// 攻撃判定0より大きい場合の攻撃前判定
	/// </summary>
	/// <returns>攻撃に使用するマスの配列(.Block)</returns>
	/// <param name="chrNow">攻撃する生物</param>
	/// <param name="infWaza">技型</param>
	private ArrayList GetAiteMass(Chara chrNow, Data.WazaInf infWaza)
	{
		// Returns an empty list when the reached column is not on the opposing side. In that case
		// the skill offers no targets and autoAttack skips it.
		ArrayList masAgoList = new ArrayList();
		if (infWaza.type == 0)										// 直線
		{
			int wazaMasX = getWazaMasX(chrNow, infWaza);			// 指定した技の攻撃するx座標
			if (!isHaniEnemy(wazaMasX, chrNow.IsEne()))				// 攻撃する位置が相手側のエリアか
			{
				return masAgoList;
			}
			for (int i = 0; i < 3; i++)
			{
				Mas mas = _mass[wazaMasX][i];
				Mas[] masAgo = new Mas[] { mas };
				masAgoList.Add(masAgo);
			}
		}
		else if (infWaza.type == 1)									// 横一列
		{
			// One group per row runs from the reached column outward and stops at the first
			// switched-off cell. A row whose first cell is switched off is dropped.
			var masList = getWazaMass(chrNow, infWaza);
			if (masList.Length <= 0 || !isHaniEnemy((int)masList[0].x, chrNow.IsEne()))
			{
				return masAgoList;
			}
			for (int line = 0; line < 3; line ++)
			{
				Mas[] masAgo = new Mas[masList.Length];
				int length = 0;
				for (; length < masList.Length; length ++)
				{
					int wazaMasX = (int)masList[length].x;				// 指定した技の攻撃するx座標
					Mas mas = _mass[wazaMasX][line];
					if (!mas.Active) break;
					masAgo[length] = mas;
				}
				if (length > 0)
				{
					masAgoList.Add(masAgo);
				}
			}
		}
		else
		{
			// Other types form one group holding every listed cell, so any of them selects the
			// whole area.
			Vector2[] masList = getWazaMass(chrNow, infWaza);
			if (masList.Length <= 0 || !isHaniEnemy((int)masList[0].x, chrNow.IsEne()))
			{
				return masAgoList;
			}
			Mas[] masAgo = new Mas[masList.Length];
			for (int k0 = 0; k0 < masList.Length; k0++)
			{
				int wazaMasX = (int)masList[k0].x;							// 指定した技の攻撃するx座標
				int wazaMasY = (int)masList[k0].y;
				masAgo[k0] = _mass[wazaMasX][wazaMasY];
			}
			masAgoList.Add(masAgo);
		}
		return masAgoList;
	}

	/// <summary>
	/// 技を選択せずパスしたり見方が動いたりしたときの判定
	/// </summary>
	/// <returns><c>true</c>, if move was autoed, <c>false</c> otherwise.</returns>
	/// <param name="chrNow">見方かエネミーのキャラ</param>
	private bool autoMove(Chara chrNow)
	{
		// Searches for one step that brings a target within reach of some skill. Each candidate
		// scores damage × (type + 1), and the highest score wins; a candidate must have a free,
		// active destination on the unit's own side.
		int chkmdm = -999;
		int chkmwi = -1;
		int mmoveX = 0;
		int mmoveY = 0;
		// --
		bool flgbrk = false;
		for (int a = 0; a < 4; a++)
		{
			int wazaMi = chrNow.GetWaza(a);
			if (wazaMi < 0) continue;
			Data.WazaInf waza = Data.getWazaInf(wazaMi);
			bool flgDmg = waza.mp <= chrNow.cp;
			// An enemy counts an affordable skill as usable only on a coin flip, which varies its
			// movement.
			if (flgDmg && chrNow.IsEne())
			{
				flgDmg = UnityEngine.Random.Range(0, 2) == 1;
			}
			// Once a candidate from a usable skill is found, unusable skills are no longer
			// considered; before that, they still guide the step.
			if (!flgDmg && flgbrk) continue;
			for (int c = 0; c < 6; c++)
			{
				if (!isHaniEnemy(c, chrNow.IsEne())) continue;
				for (int d = 0; d < 3; d++)
				{
					Chara chr = getChrOfPos(c, d);
					if (chr != null)
					{
						int dmg = getDamage(chrNow, waza, chr);
						if (dmg > 0)
						{
							int mdm = dmg * (waza.type + 1);		// 技方法の補正
							if (mdm <= chkmdm) continue;			// 今までの候補以下なら何もしない
							int wazaMasX = getWazaMasX(chrNow, waza);
							if (wazaMasX == chr.masX) continue;
							// The step goes one column toward the target. For example, a skill
							// reaching column 1 against a target in column 0 moves the unit one
							// column lower.
							int mdirX = chr.masX > wazaMasX ? 1 : -1;		// 相手に近づく向き
							int mmx = chrNow.masX + mdirX;
							if (!isHaniPal(mmx, chrNow.IsEne())) continue;
							// Rows are tried as same, one up, one down, two up, two down, and the
							// first free active cell ends the search for that target.
							int[] mdirYList = new int[] { 0, -1, 1, -2, 2 };
							for (int f = 0; f < mdirYList.Length; f++)
							{
								int mdirY = mdirYList[f];				// tbl/0,-1,1,-2,2どれか
								int mmy = chrNow.masY + mdirY;
								if (mmy < 0 || mmy >= 3) continue;


								if (!_mass[mmx][mmy].Active) continue;
								Chara mchr = getChrOfPos(mmx, mmy);
								if (mchr == null)
								{
									chkmdm = mdm;
									chkmwi = wazaMi;
									mmoveX = mmx;
									mmoveY = mmy;
									flgbrk = flgDmg;
									break;
								}
							}
						}
					}
				}
			}
		}

		if (chkmwi >= 0)
		{
			_autoToX = mmoveX;
			_autoToY = mmoveY;
			return true;
		}
		return false;
	}

	/// <summary>
	/// 移動する場合のキャラの座標を再設定
	/// </summary>
	private void moveChr(Chara chr, int tx, int ty)
	{
		// The coordinates are updated first so updateHani sees the new position. posMonsNext is
		// kept for act_result, which moves the mini status after the animation.
		chr.masX = tx;
		chr.masY = ty;

		chr.posMonsNext = GetGroundPos2D(tx, ty);
		
		updateHani();
		chr.mons.AnimMove(chr.posMonsNext, 0, 0.5f);
	}

	/// <summary>
	/// 設置作業中にユニットを切り替えプレビューして、「戦闘開始」ボタン押下で確定する作業
	/// </summary>
	private void DeckHanei()
	{
		// キャラの移動を配列に反映
		int[] deckSaiban = new int[Save.decks[_deck].Length];
		// The deck is rebuilt from the board: 255 marks every slot empty, then each placed ally
		// goes to slot (column - 3) * 3 + row; for example, column 4, row 2 gives slot 5. Units
		// from the old deck that are not on the board are then put into the first free slots in
		// their old order.
		Save.decks[_deck].CopyTo(deckSaiban, 0);
		for (int i = 0; i < Save.decks[_deck].Length; i ++)
		{
			Save.decks[_deck][i] = 255;
		}
		int sui = chrs[0].Length;
		for (int i = 0; i < sui; i++)
		{
			Chara chr = chrs[0][i];
			if(chr == null) continue;
			if (!chr.isEnabled())  continue;
			int k = (chr.masX - 3) * 3 + chr.masY;
			Save.decks[_deck][k] = chr.ixPal;
		}
		// デッキに変更があっても順番を崩さず
		for (int i = 0; i < deckSaiban.Length; i ++)
		{
			int ixi = deckSaiban[i];
			bool isHas = false;
			for (int j = 0; j < Save.decks[_deck].Length; j ++)
			{
				if (Save.decks[_deck][j] == ixi)
				{
					isHas = true;
					break;
				}
			}
			if (isHas) continue;
			for (int j = 0; j < Save.decks[_deck].Length; j ++)
			{
				if (Save.decks[_deck][j] == 255)
				{
					Save.decks[_deck][j] = ixi;
					break;
				}
			}
		}
		print("Main#DeckHanei deck=" + _deck + " suu=" + Save.GetSuuOfDeck(_deck));
	}

	/// <summary>
	/// ステージフィールド決定
	/// </summary>
	/// <param name="group">人間：0 エネミー：1</param>
	/// <param name="type">フィールドのtype 0はない</param>
	private void SetArea(int group, int type)
	{
		// type 0 leaves every cell as it is. The layout is read forward for allies, starting at
		// column 3 row 0, and backward for enemies, so the same layout is mirrored. A 0 entry
		// switches its cell off.
		if (type == 0) return;
		int masxFrom = group == 0 ? 3 : 0;
		int masxTo = group == 0 ? 5 : 2;
		int cntStep = group == 0 ? 1 : -1;
		int[] field = Data.FIELDS[type - 1];
		int cnt = group == 0 ? 0 : field.Length - 1;
		for (int i = masxFrom; i <= masxTo; i++)
		{
			for (int j = 0; j < _mass[i].Length; j++)
			{
				_mass[i][j].Active = !(field[cnt] == 0);
				cnt += cntStep;
			}
		}
	}

	/// <summary>
	/// 持ち時間　
	/// </summary>
	/// <param name="group">見方かエネミーのcotnrol List</param>
	/// <param name="time">時間0.5f = 半秒</param>
	private void StartRest(int group, float time)
	{
		// Plays the rest animation on every cell of one side, whether or not the cell was switched
		// off.
		int masxFrom = group == 0 ? 3 : 0;
		int masxTo = group == 0 ? 5 : 2;
		for (int i = masxFrom; i <= masxTo; i++)
		{
			for (int j = 0; j < _mass[i].Length; j++)
			{
				_mass[i][j].Rest(time);
			}
		}
	}

	/// <summary>
	/// クエストの範囲外に出たのでreturtn状態
	/// </summary>
	/// <param name="group">見方かエネミーのcotnrol List</param>
	private void RestChrs(int group)
	{
		// Allies on switched-off cells leave the battle: Battling is cleared and masX set to -1,
		// which takes them out of turn order and lookups.
		for (int i = 0; i < MAX_SUU_MEMBER; i++)
		{
			Chara chr = chrs[group][i];
			if (chr == null) continue;
			if (!chr.isEnabled()) continue;
			var mas = _mass[chr.masX][chr.masY];
			if (!mas.Active)
			{
				chr.Battling = false;
				chr.masX = -1;
				chr.mons.AnimRest(0, 0.6f);
			}
		}
	}

	#region --- Message ---
	private void MsgInit()
	{
		// Filling the window with seven blank lines makes new text appear at the bottom and keeps
		// the row trimming in PlayMessage consistent.
		subScreenGUIText = GameObject.Find("TxtMsg").GetComponent<Text>();
		subScreenGUIText.text = string.Empty;
		for(int i = 0; i < MAX_ROW_COUNT ;i++)
		{
			subScreenGUIText.text += "\n";
		}
	}

	/// <summary>
	/// messageList管理
	/// </summary>
	private void MsgUpdate()
	{
		// Only one message types at a time; PlayMessage clears isPrinting when it finishes, and
		// the next queued message starts on the following frame.
		if (messages.Count > 0)
		{
			if (!isPrinting)
			{
				isPrinting = true;
				string message = messages[0];
				messages.RemoveAt(0);
				StartCoroutine("PlayMessage", message);
			}
		}
	}
	
	/// <summary>
	/// メッセージを表示する
	/// </summary>
	public void SetMessage(string message, float delay = 0)
	{
		// Delayed messages join the queue only when their delay ends, so the order on screen
		// follows when delays expire, not call order.
		delay = Save.GetWeightBtlFloat(delay);
		if (delay > 0)
		{
			StartCoroutine(DelayMessage(delay, () =>
			{
				messages.Add(message);
			}));
		}
		else
		{
			messages.Add(message);
		}
	}

	private IEnumerator DelayMessage(float waitTime, System.Action action)
	{
		yield return new WaitForSeconds(waitTime);
		action();
	}

	/// <summary>
	/// メッセージを一文字ずつ表示する
	/// </summary>
	/// <param name="message">message</param>
	private IEnumerator PlayMessage(string message)
	{
		// Longer messages are cut to their first 254 characters.
		if (message.Length > 255)
		{
			message = message.Substring(0, 254);
		}
		char[] chars = message.ToCharArray();

		string disp = subScreenGUIText.text;
		disp += "\n";

		// Each step adds ADDITION_NUM characters plus one per waiting message; for example, a
		// 150-character message with nothing waiting types in two steps of 100 and 50.
		var counting = Main.ADDITION_NUM + messages.Count;		// 待ちメッセージが多いほど早く表示する
		for (var limit = 0; limit < chars.Length; limit += counting)
		{
			if (disp.EndsWith(Main.CURSOR_STR))
			{
				disp = disp.Remove(disp.Length - 1);
			}
			for (int step = 0; step < counting; step++)
			{
				if ((limit + step) >= chars.Length)
				{
					break;
				}
				disp += chars[limit + step];
			}
			disp += Main.CURSOR_STR;
			string[] lines = disp.Split('\n');
			// Only the last seven lines are kept; for example, nine lines drop their first two.
			if (lines.Length > MAX_ROW_COUNT)
			{
				disp = string.Empty;
				for (int cnt = lines.Length-MAX_ROW_COUNT; cnt < lines.Length; cnt++)
				{
					disp += lines[cnt];
					if (cnt < lines.Length - 1)
					disp += "\n";
				}
			}
			subScreenGUIText.text = disp;
			yield return new WaitForSeconds(0.001f);
		}
		
		// The cursor is removed after the last step so the finished line stays clean for the next
		// message.
		if (disp.EndsWith(Main.CURSOR_STR))
		{
			disp = disp.Remove(disp.Length - 1);
			subScreenGUIText.text = disp;
		}
		isPrinting = false;
	}
	#endregion ---
}
