/*
 * Shows a popup listing CampUnit candidates in a table, with status and waza panels for the
 * selected row and one button that sends the selection to the stored CampUnit. Show keeps the
 * CampUnit in a static field, loads the prefab once and raises needInit. The next Update then runs
 * Init0 a single time. Init0 sizes and fills the table, prepares the panels and builds the keitou
 * and sort menus. Cell changes update _ixNow and the panels. The button opens a confirmation
 * alert, and its OK path checks capital before calling Oya.Shoukan. The sort key is static, so it
 * carries over to the next opening.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupZknTableView : PopupBase, IChangeCell {
	static CampUnit _oya;
	public static CampUnit Oya { get { return _oya; } }

	[SerializeField]
	private Capital _capital;
	[SerializeField]
	private StsBtl _sts0;
	[SerializeField]
	private Wazas _wazas;
	[SerializeField]
	ZknTableViewController _unitTable;

	/// <summary>
	/// Signed sort key passed to LoadDataShoukan, where the sign marks direction; zero until a sort
	/// item is picked.
	/// </summary>
	public static int _sort = 0;
	[SerializeField]
	private MenuTgl _menuSort;

	/// <summary>
	/// Set from the keitou menu as index minus one, so menu item 0 gives -1.
	/// </summary>
	private int _typeKei = -1;
	[SerializeField]
	private MenuTgl _menuKei;

	/// <summary>
	/// Pal index of the selected row, or -1 when nothing is selected.
	/// </summary>
	private int _ixNow = -1;
	[SerializeField]
	private Btn _btn;

	public bool needInit = false;
	[SerializeField]
	private Image _overlay;
	[SerializeField]
	private GameObject _btns;

	public static PopupBase Show(CampUnit oya, PopupBtnOptions options = null) {
		_oya = oya;
		if (prefab == null) {
			prefab = Resources.Load ("Prefabs/UI/PopupZknTableView") as GameObject;
		}
		var popup = Show (prefab, options) as PopupZknTableView;
		popup.needInit = true;
		return popup;
	}
		
	/// <summary>
	/// Picking the same sort item again flips the sign. From _sort 3, picking menu item 2 gives 3,
	/// which matches |3|, so _sort becomes -3; picking it again gives 3 again. Cells are deleted
	/// before Init so the table is rebuilt under the new order.
	/// </summary>
	void OnChgMenuSort() {
		int sortBefore = _sort;
		_sort = _menuSort._ixNow + 1;
		if (Math.Abs (sortBefore) == _sort) {
			_sort = -sortBefore;
		}

		_unitTable.DelCellAll ();
		Init ();
		_menuSort.AllOff ();
	}
	public void OnChgMenuKei() {
		_typeKei = _menuKei._ixNow - 1;
		Init ();
	}
	public void OnClickBtn() {
		Shoukan ();
	}
	/// <summary>
	/// Reloads rows with the current sort and keitou and re-registers this popup as the cell-change
	/// listener.
	/// </summary>
	void Init() {
		Util.Log ("PopupZknTableView#Init typeKei=" + _typeKei);
		_unitTable.LoadDataShoukan (_sort, _typeKei);
		_unitTable.SetChangeCellListener (this);
	}
	void Init0() {
		Data.InitTableRect (_unitTable);

		Util.Log ("PopupZknTableView#Start _unitTable=" + _unitTable);
		this.Init ();

		_capital.Repaint ();
		_sts0.Init ();
		_wazas.Init ();

		Util.Log ("PopupZknTableView#Start _menuKei=" + _menuKei);
		Data.SetTglKeitou (_menuKei);
		_menuKei.SetChangeTglDelegate (() => {
			this.OnChgMenuKei();
		});

		// Sort name 1 is never offered, so menu item 0 shows NM_SORT[0] and menu item i >= 1
		// shows NM_SORT[i + 1].
		for (int i = 0; i < Data.NM_SORT.Length; i++) {
			if (i == 1) {
				continue;
			}
			_menuSort.AddTglBase(Data.NM_SORT[i], false, true);
		}
		_menuSort.SetChangeTglDelegate(this.OnChgMenuSort);

		Util.Log ("PopupZknTableView#Start OK");
	}

	void Awake() {
	}
	void Start () {
	}
	// Update is called once per frame
	void Update () {
		// Clearing the flag first keeps Init0 from running on later frames.
		if (this.needInit) {
			this.needInit = false;
			this.Init0();
		}
	}
	// オープンアニメ
	override protected void StartAnimOpen() {
		_btns.SetActive (false);
		iTween.ValueTo (this.gameObject, iTween.Hash (
			"time", 0.5f,
			"from", 0.1f,
			"to", 1f,
			"onupdate", "UpdateAnimOpen",
			"oncomplete", "CompleteAnimOpen"
		));
	}
	void UpdateAnimOpen(float val) {
		Color col = _overlay.color;
		col.a = val;
		_overlay.color = col;
	}
	void CompleteAnimOpen() {
		Util.Log ("PopupZknTableView#CompleteAnimOpen");
		_btns.SetActive (true);
	}

	/// <summary>
	/// A negative ixCell means no row is selected. The panels are hidden and the button stopped, so
	/// Shoukan is reached only after a real selection.
	/// </summary>
	public void OnChangeCell(int ixCell) {
		this._ixNow = ixCell < 0 ? -1 : _unitTable.GetData (ixCell).ixPal;
		Util.Log ("PopupZknTableView#OnChangeCell ixCell=" + ixCell + " ixNow=" + this._ixNow);
		if (this._ixNow < 0) {
			_sts0.Hide ();
			_wazas.Hide ();
			_btn.StopBtn ();
			return;
		}

		Data.ChrInf inf = Data.getChrInf (this._ixNow);
		_sts0.ViewZkn (inf);
		_wazas.View (null, inf);
		_btn.SetText (Data.g ("ktt"));
		_btn.gameObject.SetActive (true);
	}

	// 招喚
	void Shoukan() {
		// Returns with no dialog when the record's asrt is zero.
		if (Save.GetRekiChr (_ixNow).asrt == 0) {
			return;
		}

		Data.ChrInf inf = Data.getChrInf (_ixNow);

		AlertViewController.Show (
			Data.g ("skn")
			, Data.g ("sknex", inf.nm, "" + inf.cost)
			, new AlertViewOptions () {
				cancelButtonTitle = Data.g ("iie")
				, cancelButtonDelegate = () => {
				}
				, okButtonTitle = Data.g ("yes")
				, okButtonDelegate = () => {
					// Capital is checked only when OK is pressed. If it fails, the error alert
					// replaces the action.
					if (CheckErr(inf)) {
						return;
					}
					Oya.Shoukan(this._ixNow);
				}
			});
	}
	/// <summary>
	/// The only check is cost against Save.Capital. A cost equal to the capital passes. On failure
	/// it shows an alert and returns true.
	/// </summary>
	private bool CheckErr(Data.ChrInf inf) {
		string str = null;
		if (inf.cost > Save.Capital) {
			str = Data.g ("sknerex");
		}

		if (str != null) {
			AlertViewController.Show(
				Data.g ("skner")
				, str
				, null
			);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Cached after the first Resources.Load and shared by every later Show.
	/// </summary>
	private static GameObject prefab = null;
}
