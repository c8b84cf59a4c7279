/*
 * Battle tab of the camp. It holds an area toggle menu, a stage table for the chosen area, a level
 * menu and a start button that sends the choice to the Battle scene. Start builds the area menu
 * and calls Init, which fills the table and area summary. The table reports the selected row to
 * OnChangeCell, which fills the stage info and enables the button. The choice reaches the battle
 * through Main._area, Main._noStg and Main._lv, and the second sub-tab's state depends on quests.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CampBtl : MonoBehaviour , IChangeCell , IChangeMenuTgl{
	
	[SerializeField] private Inf1 _infArea;
	[SerializeField] private SuuPerInf[] _infLvs;
	[SerializeField] private Inf1[] _infStgs;
	[SerializeField] private GameObject _infStgsBase;

	
	[SerializeField] private GameObject[] _contents;
	[SerializeField] private Toggle[] _tabs;
	[SerializeField] private AnmNew _new;
	

	[SerializeField] private BtlTableViewController _table;
	[SerializeField] private MenuTgl _menuArea;
	[SerializeField] private MenuTgl _menuTgl;
	

	/// <summary>
	/// Index in the level menu, which lists levels from highest down, so index 0 is level
	/// SUU_LV_STG. OnClickBtn converts it with SUU_LV_STG - ixLv; with 3 levels, index 2 gives
	/// level 1.
	/// </summary>
	private int ixLv;
	
	public void OnChgTab(int ix){
		ChgTab(ix);
	}
	
	/// <summary>
	/// When the quest tab (1) turns off, its new-mark comes back if a new quest remains. When tab 0
	/// turns off, the mark is hidden.
	/// </summary>
	public void ChgTab(int ix, bool skipSE=false){
		_contents[ix].SetActive(_tabs[ix].isOn);
		if(_tabs[ix].isOn){
			if(!skipSE){
				AppSound.playSe(AppSound.SE_ON);
			}
		}
		else{
			if(ix == 1){
				_new.gameObject.SetActive(Save.AriNewQuest());
			}
			else{
				_new.gameObject.SetActive(false);
			}		
		}
	}
	
	public void GoNewTab(){
		_tabs[1].isOn = true;
		ChgTab (1, true);
	}
	
	/// <summary>
	/// Switches to the stage sub-tab without the sound. area is also stored in _svArea, so Init's
	/// cursor check passes and row stg is selected instead of the table's own choice.
	/// </summary>
	public void GoAreaStg(int area, int stg){
		_tabs[0].isOn = true;
		ChgTab (0, true);
		_svArea = area;
		Main._area = area;
		Main._noStg = stg;
		// Before Start has added the area toggles, Start itself picks up Main._area and _noStg.
		if(!_started){
			return;
		}
		_menuArea.ChgTgl (area);
		OnChgMenuArea ();
	}
	
	/// <summary>
	/// The table is emptied before Init reloads it for the area now selected in the menu.
	/// </summary>
	public void OnChgMenuArea () {
		Main._area = _menuArea._ixNow;
		_table.DelCellAll ();
		Init();
	}
	
	public void OnChgMenuTgl(int ix){
		Util.Log ("CampBtl#OnChgMenuTgl " + ix);
		ixLv = ix;
	}
	
	private void InitMenuLv(){
		_menuTgl.SetHead(Data.g("lvsntk"));
		for (int i = Save.SUU_LV_STG-1; i >= 0 ; i--) {
			_menuTgl.AddTgl("LV " + Chara.StrLv(i+1), i == Save.SUU_LV_STG-1 , true);
		}
		_menuTgl.SetListener (this);
		return;
	}
	
	private void HideMenuLv(){
		_menuTgl.gameObject.SetActive (false);
	}
	private void ViewMenuLv(){
		_menuTgl.gameObject.SetActive (true);
	}	
	
	/// <summary>
	/// Stage number of the selected row: -1 before any selection, -2 for the row showing the
	/// Save.survs record, otherwise the stage index.
	/// </summary>
	private int _ixNow = -1;
	private int _svArea;
	private bool _started;
	
	[SerializeField] private Btn _btn;
	
	/// <summary>
	/// The entry wait is checked only once a row is selected and an area is set. For row -2,
	/// survArea is recorded, which also makes LoadProc resume into the battle, and up to 5 elixirs
	/// are taken when any are held: holding 8 gives 5, holding 3 gives 3. Scene state is saved
	/// before the switch.
	/// </summary>
	public void OnClickBtn() {
		if(!Save.AriDeckIn()){
			AlertViewController.Show("NG", Data.g("btlster"));
			return;
		}

		if(_ixNow >= 0){
			if(Main._area >= 0){
				int sec = Util.GetNowSec();
				string err = GetErrEnter(Main._area, sec);
				if(err != null){
					AlertViewController.Show("NG", err);
					return;
				}
			}
		}
		
		Main._noStg = _ixNow;
		Save.survNow = 0;
		Util.Log("CampBtl#OnClickBtn _noStg=" + Main._noStg + " area=" + Main._area);
		
		if(Main._noStg == -2){
			Save.survArea = Main._area;
			if(Save.SuuItm0(Data.NO_ITM_ELIX) > 0){
				Save.survItm = Mathf.Min(Save.SuuItm0(Data.NO_ITM_ELIX), 5);
			}
			Save.SaveDt();
		}

		Main._lv = Save.SUU_LV_STG-ixLv;
		Save.SaveSceneCamp();
	
		SceneManager.LoadScene("Battle");
	}

	private void Init (){
		// isOpenEncore is passed to LoadData. AREA2KEI 0 or above, or -2, opens it once this
		// area's clears reach one level's stage count; with 10 stages, 10 clears. For -1, every
		// area must reach its own count.
		int suuStg = Data.GetSuuStg(Main._area);
		int suuStgAll = suuStg*Save.SUU_LV_STG;
		int suuClr = Save.SuuStgClr(Main._area);

		_infArea.View(Data.g("aranm", new string[]{Data.AREA_NM[Main._area]}), Util.GetPer(suuClr, suuStgAll));
		
		
		bool isOpenEncore = false;
		if(Data.AREA2KEI[Main._area] >= 0){
			isOpenEncore = suuClr >= suuStg;
		}
		else if(Data.AREA2KEI[Main._area] == -1){
			isOpenEncore = true;
			for(int i=0;i<Data.AREA_NM.Length;i++){
				if(Save.SuuStgClr(i) < Data.GetSuuStg(i)){
					isOpenEncore = false;
					break;
				}
			}
		}		
		else if(Data.AREA2KEI[Main._area] == -2){
			isOpenEncore = suuClr >= suuStg;
		}

		int ixSelect = _table.LoadData (Main._area, isOpenEncore);
		
		// 初期カーソル位置
		if(Main._area == _svArea && Main._noStg >= 0){
			ixSelect = Main._noStg;
		}

		_table.SetChangeCellListener (this);
		_table.ToCell (ixSelect, true);
		Camp.Instance.ChgBg(Data.AREA_BG[Main._area]);
		
		for (int i = 0; i < Save.SUU_LV_STG; i++) {
			_infLvs[i].View("LV " + Chara.StrLv(i+1), Save.SuuStgClr(Main._area, i+1), suuStg, string.Empty);
		}
	}

	private void Start () {
		Data.InitTableRect(_table);
		
		// リスト
		int suuArea = Data.AREA_NM.Length;
		Util.Log("CampBtl#Start area suu=" + suuArea);
		// Every area adds one toggle, locked or not, so the menu index equals the area number that
		// OnChgMenuArea reads back. An active, unselected area with no win on its first stage gets
		// a new-mark.
		for (int i = 0; i < suuArea; i++) {
			if(i < Save.activeAreas.Length && Save.activeAreas[i]){
				Toggle tgl = _menuArea.AddTgl(Data.AREA_NM[i], i == Main._area, true);
				if(!tgl.isOn && Save.areas[i][0].suuWin == 0){
					// 新しい場所にマークを付ける
					tgl.transform.Find("IconNew").GetComponent<AnmNew>().gameObject.SetActive(true);
				}
			}
			else{
				_menuArea.AddTgl (Data.g("hatena3"), false, false);
			}
		}
		_menuArea.SetChangeTglDelegate (() => {
			OnChgMenuArea ();
		});

		_svArea = Main._area;
		// Set before Init, so later GoAreaStg calls drive the menu directly instead of leaving it
		// to Start.
		_started = true;
		
		HideMenuLv ();
		InitMenuLv ();
		Init ();
		
		_tabs [1].interactable = Save.AriQuest ();
		if(!Save.AriNewQuest()){
			_new.gameObject.SetActive (false);
		}
	}
	
	private void Update () {
	}


	public void OnChangeCell(int ixCell) {
		
		_ixNow = _table.GetData (ixCell).noStg;
		
		HideMenuLv ();
		_infStgs [2].gameObject.SetActive(false);
		// ステージ情報
		// まだ開放されていないステージ
		if(_ixNow > 0 && Save.areas[Main._area][_ixNow-1].suuWin == 0){
			_infStgsBase.SetActive (false);
			_btn.StopBtn();
		}
		else if(_ixNow == -2){
			_infStgs [0].View (Data.g("svlrec"), Save.StrRen (Save.survs[Main._area]));
			_infStgs [1].View (Data.g("svlbns"), Data.g("svlbnsex", new string[]{ string.Empty+100, string.Empty+500 }));
			_infStgsBase.SetActive (true);
			_btn.StartBtn(Data.g("btlstt"), 0, 0);
		}
		else{
			Save.Area area = Save.areas[Main._area][_ixNow];
			_infStgs [0].View (Data.g("btlwin"), string.Empty + area.suuWin);
			
			_infStgs [1].View (Data.g("btlbns"), string.Empty + Save.GetDbgPrize (Main._area, _ixNow));
			
			// The level menu appears only after as many wins as there are levels.
			if(area.suuWin >= Save.SUU_LV_STG){
				ViewMenuLv();
			}
			
			Data.StgInf inf = Data.GetStgInf(Main._area, _ixNow);
			
			string exStg = null;
			string exExStg = Data.g("hatena5");
			bool exWined = area.suuWin > 0;
			bool exIsSm = true;
			
			// The first bonus found is shown, checked in this order: area, deck, Cp, item,
			// monster, stock. Before the first win a placeholder replaces it. The second text
			// appears only after a win, and never for an item bonus.
			if(inf.Area >= 0){
				exStg = Data.g("ararls", new string[]{ Data.AREA_NM[inf.Area] });
			}
			else if(inf.Deck){
				exStg = Data.g("btlbns0");
			}
			else if(inf.Cp > 0){
				exStg = Data.g("btlbns1", new string[]{ string.Empty+inf.Cp });
			}
			else if(inf.Itm != 0){
				exStg = Data.getItmInf (Save.IxItm (inf.Itm)).nm;
				exIsSm = false;
			}
			else if(inf.Mons >= 0){
				exStg = Data.g("btlbns2", new string[]{ Data.getChrInf(inf.Mons).nm });
			}
			else if(inf.SuuStock > 0){
				exStg = Data.g("btlbns3", new string[]{ string.Empty+inf.SuuStock });
			}
			
			if(exStg != null){
				_infStgs [2].View(exWined ? exStg : exExStg , exWined && exIsSm ? Data.g("btlbnssm") : string.Empty);
				_infStgs [2].gameObject.SetActive(true);
			}
			
			_infStgsBase.SetActive (true);
			_btn.StartBtn(Data.g("btlstt"), 0, 0);
		}
	}

	private string GetErrEnter (int noArea, int secNow) {
		
		// Only area 0 has an entry wait, and only after every stage on every level is cleared. A
		// value of 0 or less in areaWaits means no wait.
		if (noArea != 0) {
			return null;
		}
		
		// 基本エリアにまだ先のステージがある
		if (Save.SuuStgClr (noArea) < Data.GetSuuStg(noArea)*Save.SUU_LV_STG) {
			return null;
		}
				
		int secPrev = Save.areaWaits [noArea];
		
		// まだ入場できる
		if (secPrev <= 0) {
			return null;
		}
		
		// ディレイ時間
		int diff = Data.WAIT_SEC - (secNow - secPrev);
		Util.Log ("CampBtl#GetErrEnter zan=" + diff);

		// まだ入場できる
		if (diff <= 0) {
			return null;
		}

		// 入場不可
		return Data.g("rest") + " " + Util.GetStrRestTime (diff);
	}

}
