/*
 * Pages through the item list. LoadData rebuilds tableData from every item whose srt is nonzero,
 * so GetData indices count only listed items, not item numbers. Cells are 50 units tall.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 実装クラス
[RequireComponent(typeof(ScrollRect))]
public class ItmTableViewController : PagingViewController<ItmData>
{
	public ItmData GetData( int ix)
	{
		return tableData[ ix];
	}
	
	// メニューの表示更新
	public void LoadData()
	{
		tableData = new List<ItmData>();
		int suu = Data.getSuuItm();
		for( int i=0; i < suu; i++) {
			Data.ItmInf itm = Data.getItmInf0( i);
			if ( itm.srt == 0) continue;
			tableData.Add( new ItmData( itm));
		}

		UpdateContents(-1);
	}

	protected override float CellSizeAtIndex (int index)
	{
		return 50f;
	}

	public void OnPressCell(ItmTableViewCell cell)
	{
		ToCell( cell.DataIndex, true);
	}

}
