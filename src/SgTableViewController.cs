/*
 * Lists sg entries in sorted order, optionally limited to one category and to entries Save.SumiSg
 * reports.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class SgTableViewController : PagingViewController<SgData> {
	/// <summary>
	/// データの状態を取得します
	/// </summary>
	/// <returns>データ</returns>
	/// <param name="ix">データのindex</param>
	public SgData GetData(int ix) {
		return tableData [ix];
	}

	/// <summary>
	/// テーブルビューのコンテンツを更新します
	/// </summary>
	public bool LoadData(bool sumi, int cat) {
		tableData = new List<SgData>();

		int suuSg = Data.SuuSg ();
		int ixSt = 0;
		int ixEd = 0;
		// Categories are consecutive ranges of sorted positions. With SG_SUU_CATS starting {10,
		// 20}, cat 1 gives ixSt 10 and ixEd 29. A negative cat covers every position.
		if (cat >= 0) {
			for (int i = 0; i < cat; i++) {
				ixSt += Data.SG_SUU_CATS [i];
			}
			ixEd = ixSt + Data.SG_SUU_CATS [cat] - 1;
		} else {
			ixEd = suuSg - 1;
		}

		for (int i = 0; i < suuSg; i++) {
			if (i < ixSt) {
				continue;
			}
			if (i > ixEd) {
				break;
			}

			// i is a sorted position. Srt2Sg maps it to the sg index, and i + 1 becomes the shown
			// number.
			int sg = Data.Srt2Sg(i);
			if (sumi && !Save.SumiSg(sg)) {
				continue;
			}
			tableData.Add (new SgData (sg, i + 1));
		}
			
		// With no rows it returns false before UpdateContents, so the view is not refreshed for
		// the empty list.
		if (tableData.Count <= 0) {
			return false;
		}

		this.UpdateContents(-1);
		return true;
	}

	/// <summary>
	/// 各セルの高さを返します
	/// </summary>
	protected override float CellSizeAtIndex(int index) {
		// Every row is a fixed 30 units tall.
		return 30;
	}

	public void OnPressCell(SgTableViewCell cell) {
		this.ToCell (cell.DataIndex, true);
	}
}
