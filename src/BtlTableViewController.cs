using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 実装クラス
[RequireComponent(typeof(ScrollRect))]
public class BtlTableViewController : PagingViewController<StgData>
{
	public StgData GetData( int ix)
	{
		return tableData[ ix];
	}
	
	// メニューの表示更新
	public int LoadData( int area, bool okSurv)
	{
		tableData = new List<StgData>();
		
		// 数分追加
		int suu = Data.GetSuuStg( area);
		for( int i=0; i < suu; i++) {
			tableData.Add( new StgData( area, i));
		}

		if ( okSurv) {
			// The survival row is appended last, so stage indices still match list indices.
			tableData.Add( new StgData( area, -2));
		}
		
		UpdateContents(-1);

		// Returns the stage after the last one won, or the last stage once that is won; 0 only when
		// nothing is won.
		for ( int i=suu-1; i > 0; i--) {
			if ( Save.areas[ area][ i].suuWin>0 || Save.areas[ area][ i-1].suuWin>0) {
				return i;
			}
		}
		return 0;
	}

	protected override float CellSizeAtIndex (int index)
	{
		// Every stage row has the same fixed height.
		return 100f;
	}

	public void OnPressCell(BtlTableViewCell cell)
	{
		Util.Log("BtlTableViewController#OnPressCell");
		ToCell( cell.DataIndex, true);
	}

}
