/*
 * Popup that combines two source entries into the character at _ixPal. Show sets needInit0, so the
 * first Update runs Init, which reloads both tables, restores the saved positions and shows the
 * result cell. Picking a cell in table 0 refills table 1 through OnChangeCell, and any change in
 * table 1 runs ViewResult, which updates the button and records the pair in _motos. Confirming
 * runs GoKenkyuu, which flags the character, updates the two sources, saves and plays an
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupKenkyuu : PopupBase, IChangeCell {

	[SerializeField] ZknTableViewCell _cellResult;

	[SerializeField] ZknTableViewController[] _tables;
	
	[SerializeField] Btn _btnGo;
	
	public int _kekka;
	
	public bool needInit0;  // Unity update()中に初期化を行うために使うフラグ
	
	int _ixPal;
	int[] _poss;
	/// <summary>
	/// Filled by ViewResult. GoKenkyuu skips -1, passes other negative values to Save.IxItm, and
	/// treats non-negative values as character indices.
	/// </summary>
	int[] _motos = new int[2];
	/// <summary>
	/// Init sets this so that only the first OnChangeCell after loading restores table 1's saved
	/// position; later selections pass -1.
	/// </summary>
	bool needInit;

	[SerializeField] Image _overlay;   // 暗幕
	[SerializeField] GameObject _btns;   // ボタン


	public static PopupBase Show( int ixPal, PopupBtnOptions options=null ) {
		if (prefab == null) {
			prefab = Resources.Load("Prefabs/UI/PopupKenkyuu") as GameObject;
		}
		PopupKenkyuu po = (PopupKenkyuu)Show(prefab, options);
		po._ixPal = ixPal;
		po.needInit0 = true;
		return po;
	}

	public void OnClickBtnGo() {

		// 確認
		string str = Data.g("kqcnf");
		str = str + "\n" + Data.g("kqex0");
		// Only values of -1000 or lower add the extra line to the confirmation.
		if ( _motos[1] <= -1000) {
			str = str + "\n" + Data.g("kqex1");  // 稀少コア使用
		}
		AlertViewController.Show(
		Data.g("cnf"),
		str,
		new AlertViewOptions
		{
			cancelButtonTitle = Data.g("iie"),
			cancelButtonDelegate = () => { },
			okButtonTitle = Data.g("yes"),
			okButtonDelegate = () => { GoKenkyuu(); },
		});
	}

	public void Init( int ixPal) {
		needInit = true;
		
		// init
		Data.InitTableW( _tables[0], null); Data.InitTableW( _tables[1], null);
		
		_ixPal = ixPal;
		Save.YuusenKenkyuu( _ixPal);
		_poss = Save.Kenkyuus;
		Util.Log( "PopupKenkyuu#Init _poss0=" + _poss[ 0] + " _poss1=" + _poss[ 1]);
		
		_tables[ 0].LoadDataKenkyuuMoto( Data.getChrInf( _ixPal)._kenkyuu0, _poss[0], -1);
		_tables[ 0].SetChangeCellListener( this);
		
		// 結果用
		ZknData result = new ZknData( _ixPal, false, ( Save.GetRekiChr( _ixPal).asrt!=0) ? Data.g("kqfy") : "");
		_cellResult.UpdateContent( result);
		_cellResult.FitImg( result.spr);
	}
	
	public void OnChangeCell( int ixCell) {
		Util.Log( "PopupKenkyuu#OnChangeCell needInit=" + needInit + " ixCell = " + ixCell + " _poss[0]=" + _poss[0] + " _poss[1]=" + _poss[1]);
		// Table 0 reports its restored selection first, and table 1 gets its saved position only
		// when that selection matches the saved one.
		if ( needInit && ixCell == _poss[0]) {
			needInit = false;
			InitTable1( ixCell, _poss[ 1]);
		} else {
			InitTable1( ixCell, -1);
		}
	}
	
	public void InitTable1( int ixCell, int pos=-1)
	{
		// table2 の Data(pal)
		int ixPal = -1;
		// ixPal stays -1 when the cell has no data.
		if ( _tables[ 0] != null && _tables[ 0].GetData( ixCell) != null) {
			ixPal = _tables[ 0].GetData( ixCell).ixPal;
		}
		_tables[ 1].LoadDataKenkyuuMoto( Data.GetKenkyuuMoto2( _ixPal, ixCell), pos, ixPal);
		_tables[ 1].SetChangeCellDelegate( ()=> { ViewResult(); });   // どちらのテーブルのセルでも反応する
	}

	void ViewResult() {
		int ixCell0 = _tables[ 0].GetCelIx();
		// With nothing selected in table 0, the button is hidden and _motos keeps its previous
		// pair.
		if ( ixCell0 < 0) {
			_btnGo.StopBtn();
			return;
		}

		// table情報
		ZknData z0 = _tables[ 0].GetData( ixCell0);
		ZknData z1 = _tables[ 1].GetData( _tables[ 1].GetCelIx());

		// 研究・融合不可
		if ( z0.isErr || z1.isErr || Save.GetRekiChr( _ixPal).asrt != 0) {
			_btnGo.SetInteractive( false);
			_btnGo.SetText( Data.g("kqfk"));
			_btnGo.gameObject.SetActive( true);
			return;
		}
		
		// 2体の element 値をセット
		_motos[ 0] = z0.ixPal;
		_motos[ 1] = z1.ixPal;
		_btnGo.SetInteractive( true);
		_btnGo.SetText( Data.g("kqstt"));
		_btnGo.gameObject.SetActive( true);
	}
	
	// 研究実行
	void GoKenkyuu() {
		_btnGo.StopBtn();
		
		// 研究不可情報を更新
		Save.RekiChara rk = Save.GetRekiChr( _ixPal);
		// The flag is written before the sources are processed, and SaveDt then persists both.
		rk.asrt = 1;
		Save.SetRekiChr( _ixPal, rk);
		
		foreach( int ixMt in _motos) {
			if ( ixMt == -1) {
				continue;
			}
			if ( ixMt < 0) {
				Save.DecItm( Save.IxItm( ixMt));
				Save.NeedRepaintItm = true;
			} else {
				Chara chrMt = Save.GetChrMax( ixMt, 1);
				if ( chrMt != null) {
					chrMt.Init( ixMt, 1, 0, -1, -1, 0);
				}
			}
		}

		Save.SaveDt();

		_kekka = 1;
		
		// 結果用
		ZknData result = new ZknData( _ixPal, false, "New!");
		_cellResult.UpdateContent( result);

		if ( AppSound.instance != null) {
			AppSound.instance.PauseBgm();
		}
		AppSound.playSe( AppSound.SE_KENKYUU, 0);
		
		// 激しく表示
		_cellResult._img.transform.localScale = Vector2.one;
		iTween.ScaleFrom( _cellResult._img.gameObject, iTween.Hash(
			"time", 0.5f,
			"x", 0f,
			"y", 10f,
			"oncomplete", "CompleteAnimKenkyuu",
			"oncompletetarget", gameObject));   // protected だから
	}
	
	void CompleteAnimKenkyuu() {
		Data.ChrInf inf = Data.getChrInf( _ixPal);
		AlertViewController.Show( Data.g("kqsccs"), Data.g("kqokex",inf.nm),
		new AlertViewOptions{
			okButtonTitle = "OK",
			okButtonDelegate = () => {
				// Rebuilds both tables and the result cell; asrt is now 1, so the result shows the
				// "kqfy" label.
				Init( _ixPal);
				
				// 音楽開始
				if ( AppSound.instance != null) {
					AppSound.instance.RestartBgm();
				}
				
				// キャンプ初期化
				CampUnit.Instance.Init();   // 最新情報を取得
			},
		});
	}

//--- //
	protected override void StartAnimOpen() {
		// ボタン退避
		_btns.SetActive(false);
		
		// 背景暗転
		iTween.ValueTo( gameObject, iTween.Hash(
			"time", 0.5f,
			"from", 0.1f,
			"to", 1f,
			"onupdate", "UpdateAnimOpen",
			"oncomplete", "CompleteAnimOpen"));
	}
	void UpdateAnimOpen( float val) {
		Color col = _overlay.color;
		col.a = val;
		_overlay.color = col;
	}
	void CompleteAnimOpen() {
		// The buttons come back only once the overlay reaches full alpha, so they can't be pressed
		// mid-fade.
		_btns.SetActive(true);
	}



//--- //
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () {
		if ( needInit0) {
			// Cleared before Init so that Init runs once per Show.
			needInit0 = false;
			Init( _ixPal);
		}
	}

	private static GameObject prefab = null;
}
