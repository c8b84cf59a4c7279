/*
 * Runs the camp scene. Awake hides every tab page, then the LoadProc coroutine loads data and the
 * save, yielding a frame between steps. It then either switches straight to the Battle scene when
 * saved battle state is pending, or shows the pages, heading, new-marks and music. Tab toggles
 * call OnChgTab, which swaps the page, heading and background and refreshes the new-marks.
 * StartLoading and StopLoading drive a shared fade and spinner, used by the leaderboard restore
 * chain and by the network save and load, whose requests report back through callbacks. Other camp
 * components reach the live instance through Instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

using WWWKit;

public class Camp : Manager {
	/// <summary>
	/// Set in Awake, so Instance returns null until a Camp has woken.
	/// </summary>
	private static Camp _instance;

	[SerializeField] private Canvas _canvas;

	[SerializeField] private Image _imgBack;
	[SerializeField] private AnmNew _newTabBtl;
	[SerializeField] private AnmNew _newTabUnit;
	[SerializeField] private AnmNew _newTabZkn;
	[SerializeField] private AnmNew _newTabOpt;
	/// <summary>
	/// _contents, _tabs and HEADS are indexed in parallel by tab number. ClearContents and
	/// InitContents loop over _contents and index _tabs with the same number, so _tabs must be at
	/// least as long.
	/// </summary>
	[SerializeField] private GameObject[] _contents;
	[SerializeField] private Toggle[] _tabs;
	[SerializeField] private Text _txtHead;
	[SerializeField] private string[] HEADS;

	[SerializeField] private GameObject _baseTab;
	[SerializeField] private CampUnit _campUnit;
	[SerializeField] private CampItm _campItm;

	/// <summary>
	/// True while the quit dialog is open, so repeated back presses do not stack dialogs. The
	/// dialog's No button resets it.
	/// </summary>
	private bool isConfEnd;

	[SerializeField]
	private Fade _fade;
	
	[SerializeField]
	private Image _loading;

	/// <summary>
	/// RestoreCapital copies flag 17 here before it reports.
	/// </summary>
	public bool _newCP;

	public static Camp Instance {
		get{return _instance;}
	}

	/// <summary>
	/// The sprite is swapped at once, and then the image alpha is tweened from 0.1 to 1 over half a
	/// second through UpdateChgBg, so each new background fades in.
	/// </summary>
	public void ChgBg(string fnm) {
		_imgBack.sprite = Data.BgSpr(fnm);

		iTween.ValueTo(
			_imgBack.gameObject,
			iTween.Hash(
				"time", 0.5f,
				"from", 0.1f,
				"to", 1.0f,
				"onupdate", "UpdateChgBg",
				"onupdatetarget", this.gameObject));
	}

	/// <summary>
	/// iTween calls this by name each frame of the tween. Only the alpha changes; the image's RGB
	/// is kept.
	/// </summary>
	private void UpdateChgBg(float val){
		Color c = _imgBack.color;
		c.a = val;
		_imgBack.color = c;
	}

	/// <summary>
	/// A tab's new-mark shows only while that tab is not selected. The battle mark needs suus[0] of
	/// record 20 above zero, while the unit mark needs that same count to be zero, so the two never
	/// show together. Tab 2 gets no mark here.
	/// </summary>
	public void InitNewTabs(){
		_newTabBtl.gameObject.SetActive(!_tabs[0].isOn && Save.AriNewArea() && Save.GetRekiChr(20).suus[0] > 0);
		_newTabUnit.gameObject.SetActive(!_tabs[1].isOn && Save.GetRekiChr(20).suus[0] == 0);
		_newTabZkn.gameObject.SetActive(!_tabs[3].isOn && Save.AriKenkyuu(Data.KEITOU.all));
		_newTabOpt.gameObject.SetActive(!_tabs[4].isOn && (Save.flgs[17] || Save.NeedSendSurv()));
	}

	/// <summary>
	/// Only a tab turning on plays the sound and updates the heading and background. Tab 0 uses the
	/// current area's background and the other tabs use TAB_BG[ix]. The item tab (2) rebuilds its
	/// list only when Save.NeedRepaintItm is set, and the flag is cleared before the rebuild.
	/// </summary>
	public void OnChgTab(int ix) {
		_contents[ix].SetActive(_tabs[ix].isOn);
		if(_tabs[ix].isOn){
			AppSound.playSe(AppSound.SE_ON);
			_txtHead.text = Data.g(HEADS[ix]);

			ChgBg(ix==0?Data.AREA_BG[Main._area]: Data.TAB_BG[ix]);

			InitNewTabs();
			if(ix == 2){
				if(Save.NeedRepaintItm){
					Save.NeedRepaintItm = false;
					_campItm.Init();
				}
			}
		}
	}

	/// <summary>
	/// Only the toggle is set here. Any page switching is left to whatever listens to the toggle's
	/// change event.
	/// </summary>
	public void ChgTab(int ix){
		_tabs[ix].isOn = true;
	}

	/// <summary>
	/// Hides every page and the tab bar, so nothing shows while LoadProc is still running.
	/// </summary>
	private void ClearContents() {
		for (int i = 0; i < _contents.Length; i++) {
			_contents[i].SetActive(false);
		}
		_baseTab.SetActive(false);
	}

	/// <summary>
	/// Shows only the page whose toggle is on, then shows the tab bar.
	/// </summary>
	private void InitContents() {
		for (int i = 0; i < _contents.Length; i++) {
			_contents[i].SetActive(_tabs[i].isOn);
		}
		_baseTab.SetActive(true);
	}

	private void Awake() {
		Util.Log("Camp#Awake");
		System.GC.Collect();
		_instance = this;
		// In non-debug builds, all Unity logging is switched off from here on.
		if(!Util.DBG){
			Debug.unityLogger.logEnabled = false;
		}
		ClearContents();

		Util.Log("Camp#Awake OK fps=" + Application.targetFrameRate);
	}

	private void Start() {
		Util.Log("Camp#Start");
		StartCoroutine(LoadProc());
		Util.Log("Camp#Start OK");
	}

	/// <summary>
	/// Each init step gets a frame of its own, so the spinner tween started by StartLoading keeps
	/// turning during heavy steps.
	/// </summary>
	private IEnumerator LoadProc() {
		StartLoading(null);
		yield return null;

		// 初期化ここから
		Data.Load();
		yield return null;
		Save.Init();
		yield return null;
		
		Data.InitCamera (_canvas);
		yield return null;
		Init0 ();
		yield return null;

		Save.LoadSceneCamp();

		yield return null;
		
		// 途中保存からバトルへの復帰
		if(Save.survArea >= 0 || Save.qno >= 0){
			StopLoading();
			SceneManager.LoadScene("Battle");
			yield break;
		}

		InitContents();
		
		// This fixed heading stays until a tab change replaces it with HEADS[ix].
		_txtHead.text = Data.g("untknr");
		
		InitNewTabs();

		if(AppSound.instance != null){
			AppSound.instance.StartBgm(AppSound.instance.BGM_READY);
		}

		_campUnit.Init0 ();

		StopLoading(null);
	}

	private void Update() {
		// Escape is the Android back key. isConfEnd keeps a second press from opening another
		// dialog while one is still up.
		if(!isConfEnd && Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)){
			ConfEnd();
		}
		// Called every frame while the camp scene is active.
		Save.MsgIfErr();
	}

	public void ConfEnd() {
		isConfEnd = true;
		AlertViewController.Show(Data.g("cnf"), Data.g("cnfend"), new AlertViewOptions{
			cancelButtonTitle = Data.g("iie"),
			cancelButtonDelegate = (() => {
				isConfEnd = false;
			}),
			okButtonTitle = Data.g("yes"),
			okButtonDelegate = (() => {
				Application.Quit();
			})
		});
	}

	/// <summary>
	/// Half-second fade from 0.5 to 1. LoadProc reaches this overload with StartLoading(null),
	/// because null cannot bind to the float parameters.
	/// </summary>
	public void StartLoading(Canvas popup = null) {
		StartLoading(0.5f, 0.5f, 1f, popup);
	}

	/// <summary>
	/// A given popup is pushed to sorting order -1 so the fade and spinner cover it. The spinner
	/// turns to 180 degrees every half second in a linear loop until it is hidden.
	/// </summary>
	public void StartLoading(float tm=0.5f, float from = 0.5f, float to = 1.0f, Canvas popup = null){
		_fade.FadeIn(tm, from, to);
		iTween.RotateTo(_loading.gameObject, iTween.Hash("z", 180, "time", 0.5, "easeType", "linear", "loopType", "loop"));
		_loading.gameObject.SetActive(true);
		if(popup != null){
			popup.sortingOrder = -1;
		}
	}

	/// <summary>
	/// Fades back from 1 to 0 only when the fade reports it can be stopped; the spinner is hidden
	/// either way. A given popup is raised to sorting order 1000.
	/// </summary>
	public void StopLoading(Canvas popup = null){
		if(popup != null){
			popup.sortingOrder = 1000;
		}		
		if(_fade.Stoppable()){
			_fade.FadeIn(0.5f, 1, 0);
		}
		_loading.gameObject.SetActive(false);
	}

	public delegate void CallBack(bool res);

	/// <summary>
	/// Covers the screen at once (zero-second fade held at 1), then chains RestoreCapital into
	/// RestoreSurv. cb gets true only after every pending score is reported, or false on the first
	/// failed report. The cover is removed in both cases.
	/// </summary>
	public void RestoreAll(CallBack cb){
		StartLoading(0f, 1f, 1f);
		RestoreCapital(cb);
	}

	// ﾃﾞﾊﾞｯｸﾞﾛｰﾄﾞ完了
	public void DebugCompRestore(){
		StopLoading(null);
	}

	/// <summary>
	/// Returns true when a report was sent and the chain continues in its callback, and false when
	/// it moved straight on to RestoreSurv. Flag 17 is cleared and saved only after a successful
	/// report, so a failed one stays pending. In debug builds every report counts as a success.
	/// </summary>
	public bool RestoreCapital(CallBack cb){
		Util.Log("Camp#RestoreCapital " + Save.flgs[17]);
		
		_newCP = Save.flgs[17];
		
		// 金額だけ優先してロード
		if(!Save.flgs[17]){
			RestoreSurv(cb, 0);
			return false;
		}
		Util.Log("Camp#RestoreCapital " + Save.Capital);
		Social.ReportScore(Save.MaxCapital, "CAPITAL_LEADERBOARD_ID", delegate(bool success) {
			if(Util.DBG){
				success = true;
			}
			if(success){
				Save.flgs[17] = false;
				Save.SaveDt();
				RestoreSurv(cb, 0);
			}
			else{
				StopLoading();
				cb.Invoke(false);
			}
		});										
		
		return true;
	}

	/// <summary>
	/// Walks the surv leaderboards by index. Flag 2+ix marks survs[ix] as pending for
	/// IDS_LB_SURV[ix], and unflagged entries recurse straight to ix+1. Example with three
	/// leaderboards and only flag 3 set: ix 0 is skipped, ix 1 reports survs[1], ix 2 is skipped,
	/// and ix 3 ends with cb(true). Returns true only when this call sent a report.
	/// </summary>
	public bool RestoreSurv(CallBack cb, int ix){
		if(ix >= Data.IDS_LB_SURV.Length){
			StopLoading();
			cb.Invoke(true);
			return false;
		}
		Util.Log("Camp#RestoreSurv" + ix + " " + Save.flgs[2+ix]);
		if(!Save.flgs[2+ix]){
			RestoreSurv(cb, ix+1);
			return false;
		}
		Util.Log("Camp#RestoreSurv" + ix + " " + Save.survs[ix]);
		Social.ReportScore(Save.survs[ix], Data.IDS_LB_SURV[ix], delegate(bool success) {
			// 実機デバッグ用
			if(Util.DBG){
				success = true;
			}
			if(success){
				Save.flgs[2+ix] = false;
				Save.SaveDt();
				RestoreSurv(cb, ix+1);
			}
			else{
				StopLoading();
				cb.Invoke(false);
			}
		});	
		
		return true;
	}

	/// <summary>
	/// Posts the whole save as Base64, together with the player password and a platform value ("1"
	/// on Android or iPhone, otherwise "0"). deleg runs from the back button on success and from
	/// the OK button of every error dialog, including failure and time-out.
	/// </summary>
	public void NetSave(Canvas popup = null, Action deleg=null) {
		print("CampOption#NetSave");
		StartLoading(popup);
		byte[] data = Save.BinSave(true);
		WWWClient client;
		if(Util.DBG){
			client = new WWWClient(this, Data.URL_PHP_TEST + Data.PHP_SAVE);
		}
		else{
			client = new WWWClient(this, Data.URL_PHP + Data.PHP_SAVE);
		}
		client.AddData("md", "hktg_add");
		client.AddData("pswd", Save.PlayerPswd);

		client.AddData("platform", Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");

		string str = System.Convert.ToBase64String(data);
		
		client.AddData("bin", str);
		
		client.OnDone = delegate(WWW www) {
			StopLoading(popup);

			Util.Log(www.text);

			// Success needs the text before "<>" to be exactly "0", as in "0<>". A reply with no
			// separator, or one that starts with "<>" (pos 0), gives an error with an empty
			// message.
			int pos = www.text.IndexOf("<>");
			string mes = string.Empty;
			if(pos > 0){
				string resp = www.text.Substring(0, pos);
				if(resp.Equals("0")){
					CampUnit.InitConfBackup();
					AlertViewController.Show(Data.g("ntsvok"), Data.g("ntsvokmsg"), new AlertViewOptions{
						cancelButtonTitle = Data.g("modoru"),
						cancelButtonDelegate = deleg,
						okButtonTitle = Data.g("ntsvml"),
						okButtonDelegate = (() => {
							Util.goMailID();
						})
					});
					return;
				}
				// Text after the separator becomes the error message. For "1<>busy", pos is 1 and
				// the length is 7, so mes is "busy". For "1<>" nothing follows, so mes stays
				// empty.
				if(pos < www.text.Length -2){
					mes = www.text.Substring(pos+2);
				}
			}
			ViewError(Data.g("ntsver"), mes, deleg);
		};
		client.Request();
		
		client.OnFail = delegate(WWW www) {
			StopLoading(popup);

			Util.Log(www.error);

			ViewError(Data.g("ntsver"), www.error, deleg);
		};
		
		client.OnDisposed = delegate() {
			StopLoading(popup);
			Util.Log("Timed out");
			ViewError(Data.g("ntsver"), Data.g("ntsvermsg"), deleg);
		};

		// Ten-second limit. The OnDisposed path is logged and reported as a time-out.
		client.Timeout = 10f;
	}

	public void NetLoad(string pswd, Canvas popup = null) {
		// A null result rejects the typed password before any request is made.
		String strBin = Save.PswdFromStr(pswd);
		if(strBin == null){
			ViewError(Data.g("ntlder"), Data.g("ntldermsg"));
			return;
		}
		
		StartLoading(popup);
		WWWClient client;
		if(Util.DBG){
			client = new WWWClient(this, Data.URL_PHP_TEST + Data.PHP_LOAD);
		}
		else{
			client = new WWWClient(this, Data.URL_PHP + Data.PHP_LOAD);
		}
		client.AddData("md", "hktg_get");
		client.AddData("pswd", strBin);		
		client.AddData("platform", Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ? "1" : "0");

		client.OnDone = delegate(WWW www) {
			StopLoading(popup);

			Util.Log(www.text);

			// The reply is "version<>Base64 save". It is decoded first, so a reply that is not Base64
			// stops before anything is cleared; then all local data is cleared, the downloaded
			// save is loaded and written, and the Camp scene is reloaded from the restored save.
			int pos = www.text.IndexOf("<>");
			print("CampOption#NetLoad pos=" + pos);
			// Without a separator, the whole reply is shown as the error message.
			if(pos < 0){
				ViewError(Data.g("ntlder"), www.text);
			}
			else{
				string ver = www.text.Substring(0, pos);
				// The part before the separator is only logged.
				print("CampOption#NetLoad ver=" + ver);
				byte[] bytes = System.Convert.FromBase64String(www.text.Substring(pos+2));
				Save.ClearDt();
				Save.ClearSceneCamp();
				Save.ClearSceneBattle();
				Save.ClearNewSgs();

				Save.BinLoad(bytes);
				Save.SaveDt();
				AlertViewController.Show(Data.g("ntldok"), Data.g("ntldokmsg"), new AlertViewOptions{
					cancelButtonTitle = null,
					okButtonTitle = "OK",
					okButtonDelegate = (() => {
						Application.LoadLevel("Camp");
					})
				});
			}

		};
		client.Request();

		client.OnFail = delegate(WWW www) {
			StopLoading(popup);
			
			Util.Log(www.error);
			
			ViewError(Data.g("ntlder"), www.error);
		};
		
		client.OnDisposed = delegate() {
			StopLoading(popup);
			Util.Log("Timed out");
			// The time-out reuses the save error's message text.
			ViewError(Data.g("ntlder"), Data.g("ntsvermsg"));
		};
		
		client.Timeout = 10f;
	}

	/// <summary>
	/// One-button dialog. deleg, if given, runs on OK.
	/// </summary>
	public void ViewError(string title, string msg, Action deleg = null) {
		AlertViewController.Show(title, msg, new AlertViewOptions{
			cancelButtonTitle = null,
			okButtonTitle = "OK",
			okButtonDelegate = deleg
		});
	}

	

	private Material _imgKyouchou;
	private Color _colSvKyouchou;
	/// <summary>
	/// Saves the colour of the material on this component's own GameObject. It then loops a 0-to-1
	/// ping-pong tween on obj that calls UpdateKyouchou here.
	/// </summary>
	public void KyouchouBtn(GameObject obj) {
		_imgKyouchou = gameObject.GetComponent<Renderer>().material;
		float rKyouchou = _imgKyouchou.color.r;
		float gKyouchou = _imgKyouchou.color.g;
		float bKyouchou = _imgKyouchou.color.b;
		float aKyouchou = _imgKyouchou.color.a;
		
		_colSvKyouchou = new Color(rKyouchou, gKyouchou, bKyouchou, aKyouchou);
		
		iTween.ValueTo(obj, iTween.Hash(
			"time", 0.5f,
			"delay", 0.1f,
			"from", 0,
			"to", 1,
			"loopType", "pingPong",
			"onupdate", "UpdateKyouchou",
			"onupdatetarget", gameObject
		));
	}
	
	/// <summary>
	/// Scales the saved RGB by val and keeps the saved alpha. At 0.5, the colour (1, 0.8, 0.4)
	/// shows as (0.5, 0.4, 0.2).
	/// </summary>
	private void UpdateKyouchou(float val){
		float ra = _colSvKyouchou.r*val;
		float ga = _colSvKyouchou.g*val;
		float ba = _colSvKyouchou.b*val;
		
		_imgKyouchou.color = new Color(ra, ga, ba, _colSvKyouchou.a);
	}
}
