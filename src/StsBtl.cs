/*
 * Status panel filled either from a live Chara (View) or from ChrInf data (ViewZkn). It also has a
 * cost badge and a detail area that slides open or closed with a toggle. Awake finds the Zoku
 * child and hides the panel, so it stays hidden until one of the View methods runs. The open state
 * of the detail toggle is stored in Save.FlgOpenBtlSts.
 */
using UnityEngine;
using UnityEngine.UI;

public class StsBtl : MonoBehaviour {
	[SerializeField]
	private Image _bg;
	[SerializeField]
	private Sprite _sprBg0;
	[SerializeField]
	private Sprite _sprBg1;

	[SerializeField]
	private Text _txtNm;

	[SerializeField]
	private Toggle _tglOpen;

	[SerializeField]
	private Image _baseDetail;

	[SerializeField]
	private Text _txtLv;

	[SerializeField]
	private Text _txtExp;
	[SerializeField]
	private Text _txtExpMax;
	[SerializeField]
	private Slider _barExp;

	[SerializeField]
	private Text _txtHp;
	[SerializeField]
	private Text _txtHpMax;
	[SerializeField]
	private Slider _barHp;

	[SerializeField]
	private Text _txtCp;
	[SerializeField]
	private Text _txtCpMax;
	[SerializeField]
	private Slider _barCp;

	[SerializeField]
	private Text[] _txtStss;

	[SerializeField]
	private Text _txtCost;
	[SerializeField]
	private GameObject _objCost;

	private Zoku zoku;

	public void ViewCost(int val) {
		_txtCost.text = "" + val;
		_objCost.SetActive (true);
	}
	public void HideCost() {
		_objCost.SetActive (false);
	}

	/// <summary>
	/// Only syncs the toggle with the saved flag. The detail position is changed in OnChgTglOpen.
	/// </summary>
	public void Init() {
		_tglOpen.isOn = Save.FlgOpenBtlSts;
	}

	public void View(Chara chr) {
		_txtNm.text = chr.getStsNm ();
		_txtLv.text = chr.StrLv ();

		_bg.sprite = chr.IsEne () ? _sprBg1 : _sprBg0;
		zoku.View (chr.getStsZoku ());

		// A negative next-exp value shows "--" and a full bar. Otherwise the bar is ex / next, for
		// example 30 / 120 = 0.25.
		int ex = chr.GetExpNext ();
		if (ex < 0) {
			_txtExp.text = "--";
			_txtExpMax.text = "/ --";
			_barExp.value = 1f;
		} else {
			_txtExp.text = chr.ex + "";
			_txtExpMax.text = "/ " + ex;
			_barExp.value = (float)chr.ex / (float)ex;
		}

		_txtHp.text = chr.hp + "";
		_txtHpMax.text = "/ " + chr.getStsMhp();
		_barHp.value = (float)chr.hp / (float)chr.getStsMhp ();

		_txtCp.text = chr.cp + "";
		_txtCpMax.text = "/ " + chr.getStsMcp();
		_barCp.value = (float)chr.cp / (float)chr.getStsMcp ();

		_txtStss [0].text = chr.getStsAtk (false) + "";

		_txtStss [1].text = chr.getStsDef (false) + "";
		// Def turns red under yami and spd under plnt. Otherwise both are yellow.
		_txtStss [1].color = chr.IsSick (Data.SICK.yami) ? Color.red : Color.yellow;

		_txtStss [2].text = chr.getStsSpd (false) + "";
		_txtStss [2].color = chr.IsSick (Data.SICK.plnt) ? Color.red : Color.yellow;

		this.gameObject.SetActive (true);
	}
	public void Hide() {
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Writes only the name, zoku, max values and stats, including _txtStss[3]. The exp texts and
	/// all bars keep what an earlier View left.
	/// </summary>
	public void ViewZkn(Data.ChrInf inf) {
		_txtNm.text = inf.nm;
		_bg.sprite = _sprBg0;
		zoku.View (inf.zoku);

		_txtHp.text = "" + inf.mhp;
		_txtCp.text = "" + inf.mmp;
		_txtStss [0].text = "" + inf.atk;
		_txtStss [1].text = "" + inf.def;
		_txtStss [2].text = "" + inf.spd;
		_txtStss [3].text = "" + inf.cost;

		this.gameObject.SetActive (true);
	}

	/// <summary>
	/// MoveBy is relative, so the 1200-unit open and close moves must alternate to return the
	/// detail to its start.
	/// </summary>
	private void OpenDetail() {
		iTween.MoveBy(_baseDetail.gameObject, iTween.Hash(
			"time", .5f,
			"y", -1200
		));
	}
	private void CloseDetail() {
		iTween.MoveBy(_baseDetail.gameObject, iTween.Hash(
			"time", .5f,
			"y", 1200
		));
	}

	void Awake() {
		zoku =GetComponentInChildren<Zoku> ();
		Hide ();
	}
	void Start () {
	}

	void Update () {
	}
	/// <summary>
	/// Moves the detail for the new toggle state and saves that state for the next Init.
	/// </summary>
	public void OnChgTglOpen() {
		if (_tglOpen.isOn) {
			OpenDetail ();
		} else {
			CloseDetail ();
		}
		Save.FlgOpenBtlSts = _tglOpen.isOn;
	}
}
