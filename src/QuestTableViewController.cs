/*
 * Builds the quest table from Save.quests through a where filter. LoadData returns the row
 * position of a chosen quest number, so the caller can select it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class QuestTableViewController : PagingViewController<QuestData> {
	/// <summary>
	/// データの状態を取得します
	/// </summary>
	/// <returns>データ</returns>
	/// <param name="ix">データのindex</param>
	public QuestData GetData(int ix) {
		return tableData [ix];
	}

	/// <summary>
	/// テーブルビューのコンテンツを更新します
	/// </summary>
	public int LoadData(int where, int qno0) {
		// Stays 0 when qno0 is filtered out or missing, so the first row is chosen instead.
		int ixReturn = 0;
		tableData = new List<QuestData>();
		int qno = 0;
		foreach (Save.Quest quest in Save.quests) {
			// goNext skips the quest. A where value outside 1–4 applies no filter here.
			bool goNext = false;
			switch (where) {
			case 1:	// new
				if (quest.suu > 0) {
					goNext = true;
				}
				break;
			case 2:	// clr
				if (quest.suuClr > 0) {
					goNext = true;
				}
				break;
			case 3:	// not clr
				if (quest.sts != Save.QSTS.win) {
					goNext = true;
				}
				break;
			case 4:	// rply
				// Keeps only quests with a clear, not currently won, and with suuHassei above 1.
				if (quest.suuClr <= 0 || quest.sts == Save.QSTS.win || quest.suuHassei <= 1) {
					goNext = true;
				}
				break;
			}

			if (!goNext) {
				// Whatever the filter, only quests in start or win status become rows.
				if (quest.sts == Save.QSTS.start || quest.sts == Save.QSTS.win) {
					tableData.Add (new QuestData (qno));
					if (qno == qno0) {
						ixReturn = tableData.Count - 1;
					}
				}
			}
			// qno advances for skipped quests too, so it stays an index into Save.quests as
			// QuestData expects.
			qno += 1;
		}

		this.UpdateContents(-1);

		return ixReturn;
	}

	/// <summary>
	/// 各セルの高さを返します
	/// </summary>
	protected override float CellSizeAtIndex(int index) {
		// Every row is a fixed 100 units tall.
		return 100;
	}

	public void OnPressCell(QuestTableViewCell cell) {
		this.ToCell (cell.DataIndex, true);
	}
}
