using UnityEngine;
using UnityEngine.UI;

public class CampUnit : MonoBehaviour , IChangeCell {
	private static CampUnit _instance;

	// The list's sort, kept across scenes by Save.SaveSceneCamp/LoadSceneCamp.
	public static int _sort = 0;

	// テーブルビュー
	[SerializeField] private UnitTableViewController _table;
	[SerializeField] private MenuDeck _menuDeck;
	[SerializeField] private MenuTgl _menuType;	// All / Stock / Deck 1..n
	[SerializeField] private MenuTgl _menuLv;	// All / LV 1..4
	[SerializeField] private Capital _capital;
	[SerializeField] private Btn _btn;

	private int _type;
	private int _lv;
	// Slot of the selected row: a unit, an empty slot, or -1 for the reward row.
	private int _ixPal = -1;
	// Empty slot the summon popup was opened for.
	private int _ixAki;
	private PopupBase _popup;

	public static CampUnit Instance {
		get{return _instance;}
	}

	// After a net save the backup reminder restarts from the current stock (vals[0] starts at FIRST_STOCK).
	public static void InitConfBackup() {
		Save.vals[0] = Save.SuuStock;
		Save.SaveDt();
	}

	public void Init0() {
		Data.InitTableRect(_table);
		_menuDeck.Init();
		InitMenu();
		_capital.Repaint();
		Init();
	}

	private void InitMenu() {
		_menuType.AddTglBase(Data.g("all"), true, true);
		_menuType.AddTglBase(Data.g("stck"), false, true);
		for (int i = 0; i < Save.decks.Length; i++) {
			_menuType.AddTglBase(Data.g("deckno", "" + (i + 1)), false, true);
		}
		_menuType.SetChangeTglDelegate(() => {
			OnChgMenuType(_menuType._ixNow);
		});

		// Menu index = level, 0 = all levels.
		_menuLv.AddTglBase(Data.g("all"), true, true);
		for (int i = 1; i <= Chara.LV_MAX; i++) {
			_menuLv.AddTglBase("LV " + Chara.StrLv(i), false, true);
		}
		_menuLv.SetChangeTglDelegate(() => {
			OnChgMenuLv(_menuLv._ixNow);
		});
	}

	// 0 = all, 1 = stock (in no deck), 2 + n = deck n
	public void OnChgMenuType(int ix) {
		_type = ix;
		_table.DelCellAll();
		Init();
	}

	public void OnChgMenuLv(int ix) {
		_lv = ix;
		_table.DelCellAll();
		Init();
	}

	public void Init() {
		// Hidden until the listener reports a row, so an empty list shows nothing.
		_menuDeck.Hide();
		_btn.StopBtn();
		_table.LoadData(_type, _lv, _sort);
		_table.SetChangeCellListener(this);
	}

	private void Awake() {
		_instance = this;
	}

	public void OnChangeCell(int ixCell) {
		UnitData data = _table.GetData(ixCell);
		// The current unit changes before _menuDeck.View, so its toggle echoes reach ChgDeck for this unit.
		_ixPal = data.ixPal;
		if (_ixPal < 0) {
			_menuDeck.Hide();
			_btn.StartBtn(Data.g("lkmv"), 0, 0);
			return;
		}
		Chara chr = Save.pals[_ixPal];
		if (chr == null) {
			_menuDeck.Hide();
			_btn.StartBtn(Data.g("skn"), 0, 0);
			return;
		}
		_menuDeck.View(chr);
		_btn.StartBtn(Data.g("shosai"), 0, 0);
	}

	public void OnClickBtn() {
		// 報酬で枠を増やす
		if (_ixPal < 0) {
			if (Save.SuuStockAdded >= Save.MAX_STOCK_ADD) {
				return;
			}
			AlertViewController.Show(Data.g("wkaddsbj"), Data.g("gtbns5", "1"), new AlertViewOptions{
				cancelButtonTitle = Data.g("cnsl"),
				okButtonTitle = Data.g("lkmv"),
				okButtonDelegate = (() => {
					CampItm.GoReward(() => {
						AddStock();
						AlertViewController.Show(Data.g("omdt"), Data.g("gtbns5", "1"));
					});
				})
			});
			return;
		}
		Chara chr = Save.pals[_ixPal];
		// 空き枠は召喚
		if (chr == null) {
			_ixAki = _ixPal;
			_popup = PopupZknTableView.Show(this, new PopupBtnOptions{
				okButtonTitle = Data.g("modoru")
			});
			return;
		}
		PopupChrDetail.Show(chr);
	}

	// デッキの出し入れ
	public void ChgDeck(int no, bool isOn) {
		Chara chr = Save.pals[_ixPal];
		// MenuDeckRow.View sets isOn itself; only a real change is applied.
		if (chr == null || isOn == chr.IsDeck(no)) {
			return;
		}
		if (isOn) {
			Save.DeckOn(no, _ixPal);
		} else {
			Save.DeckOff(no, _ixPal);
		}
		Save.SaveDt();
		Init();
	}

	// 召喚 (capital was checked by the popup)
	public void Shoukan(int kind) {
		Save.Capital -= Data.getChrInf(kind).cost;
		Chara chr = new Chara();
		chr.Init(kind, 1, 0, -1, -1, 0);
		Save.pals[_ixAki] = chr;
		Save.IncSuuReki(kind, 0);
		Save.SaveDt();
		AppSound.playSe(AppSound.SE_SHOUKAN);
		// The slot it was opened for is filled now.
		_popup.Dismiss();
		_capital.Repaint();
		Init();
		Camp.Instance.InitNewTabs();
	}

	private void AddStock() {
		Save.SuuStock++;
		Save.SuuStockAdded++;
		Save.SaveDt();
		Init();
	}
}
