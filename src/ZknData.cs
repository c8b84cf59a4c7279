/*
 * Builds the display values for one list cell: text lines, a sprite, tint colors and an error flag
 * that ZknTableViewCell applies. The first constructor serves character lists and, with isShoukan,
 * shows CP cost instead of the number. The second serves Kenkyuu lists and also takes negative
 * indices, where -1 means an empty entry and other negatives an item. In both, a character whose
 * asrt is not above zero gets a black tint and placeholder name, and loses its sprite unless its
 * Keitou item is owned.
 */
using UnityEngine;
using UnityEngine.UI;
using FluffyUnderware.DevTools.Extensions;

public class ZknData {
	public string strTop;
	public string strMiddle;
	public string strBottom;
	public string strBottomRight;
	public Sprite spr;
	public int ixPal;
	/// <summary>
	/// Multiplies the sprite color; black turns the sprite into a silhouette.
	/// </summary>
	public Color col = Color.white;
	public Color colMiddle = Color.yellow;
	/// <summary>
	/// When set, ZknTableViewCell draws the middle line red at size 20 with a white outline,
	/// ignoring colMiddle.
	/// </summary>
	public bool isErr;

	public ZknData( int ixPal, bool isShoukan, string str = null ){

		this.strMiddle = string.Empty;
		this.strBottomRight = string.Empty;

		this.ixPal = ixPal;

		Save.RekiChara rek = Save.GetRekiChr( ixPal );
		Data.ChrInf inf = Data.getChrInf( ixPal );
		// 画像
		spr = Monster.GetSprMons( inf.img );
		// 名前
		if( rek.asrt > 0 ){
			// 戦ったあり
			col = Color.white;
			strTop = inf.nm;
		}
		else {
			if( ! Save.SumiItm( Data.KEITOU_ITM[ (int)inf.Keitou ] ) ) spr = null;
			col = Color.black;
			strTop = Data.g( "hatena5" );
			strBottom = string.Empty;
			// 召喚以外で系統が解禁済みならvs系統は可能性あり
			if( ! isShoukan && Save.SumiItm( Data.KEITOU_ITM[ (int)inf.Keitou ] ) && Save.KanouKenkyuu( ixPal, false ) ){
				// Reached only when not isShoukan, the Keitou item is owned and KanouKenkyuu is
				// true; YuusenKenkyuu then picks yellow kqok plus "!" over white kqcan.
				if( Save.YuusenKenkyuu( ixPal ) ){
					strMiddle = Data.g( "kqok" ) + "!";
					colMiddle = Color.yellow;
				}
				else {
					strMiddle = Data.g( "kqcan" );
					colMiddle = Color.white;
				}
			}
		}
		// すかし
		if( ! isShoukan ){ // 召喚以外で
			strBottom = "No." + inf.no;
			strBottomRight = Data.g( "ktof", Data.KEITOU_RYAKU[ (int)inf.Keitou ] );
		}
		else {
			// 召喚なので、コスト表示
			strBottom = "CP " + inf.cost;
		}

		// A non-null str replaces any middle text chosen above, in either branch.
		if( str != null ){
			strMiddle = str;
		}
	} // end ZknData

	// 研究種用
	public ZknData( int ixPal, int ix0 = -1 ){ // 元扱いではix0は自身
		spr = null;
		strTop = string.Empty;
		strMiddle = string.Empty;
		strBottom = string.Empty;
		strBottomRight = string.Empty;

		this.ixPal = ixPal;

		// Tested before the general negative check, so -1 never reaches the item branch.
		if( ixPal == -1 ){ // 無しのとき
			strMiddle = Data.g( "tndk" );
			return;
		}
		if( ixPal < 0 ){ // アイテムの場合
			int suu = Save.SuuItm( ixPal );
			int ix = Save.IxItm( ixPal );
			Data.ItmInf inf = Data.getItmInf( ix );

			spr = Data.GetSprItm( inf.img );
			// A negative count shows the placeholder name with a count of 0; a zero count shows
			// the real name; both set isErr.
			if( suu < 0 ){
				col = Color.black;
				strTop = Data.g( "hatena5" );
				strMiddle = Data.g( "sjs" ) + ":" + "0";
				isErr = true;
			}
			else {
				col = Color.white;
				strTop = inf.nm;
				strMiddle = Data.g( "sjs" ) + ":" + suu;
				if( suu == 0 ) isErr = true;
			}
			strBottom = Data.g( "itmnoof", "" + inf.no );
			return;
		}

		Save.RekiChara rek = Save.GetRekiChr( ixPal );
		Data.ChrInf chr = Data.getChrInf( ixPal );
		// 画像
		spr = Monster.GetSprMons( chr.img );
		// 名前
		bool isKanr = rek.asrt > 0;
		if( isKanr ){
			col = Color.white;
			strTop = chr.nm;
			// Checks run in order and only the first failure is shown; e.g. ix0 5 and ixPal 5
			// require 2 owned, any other ix0 requires 1.
			if( ! Save.HasChr( ixPal, ( ix0 == ixPal ) ? 2 : 1 ) ){ // 元の場合は2匹、それ以外は1匹必要
				strMiddle = Data.g( "sknnd" );
				isErr = true;
			}
			else if( Save.LvMax( ixPal ) < Chara.LV_MAX ){
				strMiddle = Data.g( "lvfsk" );
				isErr = true;
			}
			else if( ix0 == ixPal && Save.GetChrMax( ixPal, 2 ) == null ){ // 戦変元の場合、戦変先が見つからないとNG
				strMiddle = Data.g( "lvfsk" );
				isErr = true;
			}
		}
		else {
			if( ! Save.SumiItm( Data.KEITOU_ITM[ (int)chr.Keitou ] ) ) spr = null;
			col = Color.black;
			strTop = "？？？？？";
			strMiddle = Data.g( "mada" );
			isErr = true;
		}
		strBottom = "No." + chr.no;
	} // end ZknData

} // end class
