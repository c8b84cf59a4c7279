/*
 * Builds one item-list row. A negative count marks an item not yet obtained, which gets a black
 * tint and no name.
 */
using UnityEngine;

// アイテム一覧の1行分のデータ
public class ItmData
{
	public int ix;
	public string strNo;
	public string str0;
	public string str1;
	public string str2;
	public Sprite spr;
	public Color col;

	public ItmData( Data.ItmInf itm)
	{
		spr = Data.GetSprItm( itm.img);
		ix = itm.ix;
		str0 = "No." + itm.no;

		int suu = Save.SuuItm0( itm.ix);
		if ( suu >= 0) {
			col = Color.white;
			str1 = itm.nm;
			str2 = Data.g("sjof", "" + suu) + " ";
		} else {
			// 未入手
			col = Color.black;
			str2 = " " + Data.g("mada") + " ";
		}
	}
}
