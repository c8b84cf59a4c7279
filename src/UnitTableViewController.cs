/*
 * Builds the unit table from the first Save.SuuStock pal slots, filtered by type and level. Empty
 * slots are tracked so each empty row gets a real slot index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class UnitTableViewController : PagingViewController<UnitData> {
	/// <summary>
	/// データの状態を取得します
	/// </summary>
	/// <returns>データ</returns>
	/// <param name="ix">データのindex</param>
	public UnitData GetData(int ix) {
		return tableData [ix];
	}

	/// <summary>
	/// Returns the first empty slot at or after from, or -1.
	/// </summary>
	private int AkiPos(bool[] akis, int from) {
		for (int i = from; i < akis.Length; i++) {
			if (akis [i]) {
				return i;
			}
		}
		return -1;
	}
	/// <summary>
	/// An empty row takes the current empty-slot index and advances ixAki to the next one. With
	/// empty slots 2 and 5, successive empty rows get 2, then 5, leaving -1.
	/// </summary>
	private int Add1(Chara chr, int ixAki, bool[] akis, int pos) {
		int ixPal;
		if (chr == null) {
			ixPal = ixAki;
			ixAki = AkiPos (akis, ixAki + 1);
		} else {
			ixPal = chr.ixPal;
		}
		tableData.Add (new UnitData (ixPal, pos));
		return ixAki;
	}

	/// <summary>
	/// テーブルビューのコンテンツを更新します
	/// </summary>
	public bool LoadData(int type, int lv, int sort) {
		// Save.pals is expected to hold at least SuuStock entries. Each Chara's ixPal is set from
		// its slot before rows are built.
		int suuStock = Save.SuuStock;
		Chara[] tmps = new Chara[Save.pals.Length];
		bool[] akis = new bool[suuStock];
		Save.pals.CopyTo (tmps, 0);
		for (int i = 0; i < suuStock; i++) {
			if (tmps [i] != null) {
				tmps [i].ixPal = i;
			} else {
				akis [i] = true;
			}
		}
		sort = 0;
		if (sort != 0) {
			Chara.Sort (tmps, sort);
		}

		tableData = new List<UnitData>();

		int ixAki = AkiPos (akis, 0);
		int suu = 0;
		switch (type) {
		case 0:
			for (int i = 0; i < suuStock; i++) {
				Chara chr = tmps [i];
				// Type 0 lists every slot. A positive lv keeps only pals of that level and drops
				// empty slots.
				if (lv > 0 && (chr == null || chr.lv != lv)) {
					continue;
				}
				ixAki = Add1 (chr, ixAki, akis, suu++);
			}
			break;
		// Type 1 keeps empty slots and pals outside every deck, limited by lv when it is non-zero.
		case 1:	// Stock
			for (int i = 0; i < suuStock; i++) {
				Chara chr = tmps [i];
				if (chr == null) {
				} else {
					if (chr.IsDeck ()) {
						continue;
					}
					if (lv != 0) {
						if (chr.lv != lv) {
							continue;
						}
					}
				}
				ixAki = Add1 (chr, ixAki, akis, suu++);
			}
			break;
		default:	// DeckNo.1 ~ 4
			// Types 2 and up map to deck index type - 2, so type 3 lists deck index 1.
			int ix = type - 2;
			for (int i = 0; i < suuStock; i++) {
				Chara chr = tmps [i];
				if (chr == null || !chr.IsDeck(ix)) {
					continue;
				}
				if (lv != 0) {
					if (chr.lv != lv) {
						continue;
					}
				}
				tableData.Add (new UnitData (chr == null ? i : chr.ixPal, suu));
				suu += 1;
			}
			break;
		}

		// The reward row counts toward suu, so the return is true even when it is the only row.
		if ((type == 0 && lv == 0) || type == 1) {
			if (Save.SuuStockCanAdd > Save.SuuStockAdded) {
				// 報酬で増やせる枠
				tableData.Add (new UnitData (-1, suu++, true));
			}
		}

		this.UpdateContents(-1);

		return suu > 0;
	}

	/// <summary>
	/// 各セルの高さを返します
	/// </summary>
	protected override float CellSizeAtIndex(int index) {
		// Row height comes from the row's sprite, so empty and reward rows use whatever
		// SizeCellOfMons gives for a null sprite.
		return ZknTableViewController.SizeCellOfMons (tableData [index].spr);
	}

	protected override void Awake() {
		base.Awake ();
	}
	protected override void Start () {
		base.Start ();
	}

	public void OnPressCell(UnitTableViewCell cell) {
		Util.Log ("UnitTableViewController#OnPressCell");
		// ixPos equals the row's list index because positions are assigned in the order rows are
		// added.
		this.ToCell (cell.ixPos, true);
	}
}
