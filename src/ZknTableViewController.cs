/*
 * Fills a paged list of ZknData from character records and sizes each cell by its sprite width.
 * LoadData copies the ChrInf records, optionally sorts them, filters them by type and Keitou, and
 * builds one ZknData per kept record; LoadDataKenkyuuMoto builds entries from an index array
 * instead. Both replace tableData, then call DelCellAll and UpdateContents in that order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FluffyUnderware.DevTools.Extensions;

[RequireComponent( typeof( UnityEngine.UI.ScrollRect ) )]
public class ZknTableViewController : PagingViewController<ZknData> {

	public ZknData GetData( int ix ){
		// An out-of-range index such as -1 or Count returns null instead of throwing.
		if( ix < 0 || ix >= tableData.Count ) return null;
		return tableData[ ix ];
	}

	// type: 0図鑑, 1図鑑（戦ったあり）, 2研究（元の全部）, 3研究（合成素材の全部）
	public void LoadData( int sort, int type, Data.KEITOU kei = Data.KEITOU.all, bool isShoukan = false ){

		// リストを取得
		var lis = new List<Data.ChrInf>( Data.getChrInfs() );
		// The list is a copy, so sorting it leaves the order of the source records unchanged.
		int max = lis.Count;

		// sort 0 keeps the source order; any other value is passed to SortZkn.
		if( sort != 0 ){
			Chara.SortZkn( lis, sort );
		}

		// データを生成
		tableData = new List<ZknData>();
		// A type outside 0 to 3 adds nothing, leaving the list empty.
		switch( type ){
		case 0:
			for( int i = 0; i < max; i++ ){
				// 条件に基づいて処理
				Data.ChrInf inf = lis[ i ];
				if( inf.srt == 0 ) continue; // 図鑑対象外
				if( kei != Data.KEITOU.all && kei != inf.Keitou ) continue;
				tableData.Add( new ZknData( inf.ixPal, isShoukan ) );
			}
			break;
		case 1:
			for( int i = 0; i < max; i++ ){
				// 条件に基づいて処理
				Data.ChrInf inf = lis[ i ];
				if( inf.srt == 0 ) continue; // 図鑑対象外
				if( kei != Data.KEITOU.all && kei != inf.Keitou ) continue;
				// Type 1 adds one filter to type 0: characters whose asrt is 0 are dropped.
				if( Save.GetRekiChr( inf.ixPal ).asrt == 0 ) continue; // 戦ったあり以外は対象外
				tableData.Add( new ZknData( inf.ixPal, isShoukan ) );
			}
			break;
		case 2:
			for( int i = 0; i < max; i++ ){
				// 条件に基づいて処理
				Data.ChrInf inf = lis[ i ];
				// Types 2 and 3 skip the srt and kei tests here and leave all filtering to
				// IsMaybeKenkyuu; its last argument is their only difference.
				if( ! Save.IsMaybeKenkyuu( inf, kei, false ) ) continue; // 合成素材は対象外
				tableData.Add( new ZknData( inf.ixPal, isShoukan ) );
			}
			break;
		case 3:
			for( int i = 0; i < max; i++ ){
				// 条件に基づいて処理
				Data.ChrInf inf = lis[ i ];
				if( ! Save.IsMaybeKenkyuu( inf, kei, true ) ) continue; // 合成対象は対象外
				tableData.Add( new ZknData( inf.ixPal, isShoukan ) );
			}
			break;
		}

		DelCellAll();
		UpdateContents();
	}
	// 召喚のときは種族絞りがある
	public void LoadDataShoukan( int sort, int typeKei ){ // typeKeiはData.KEITOU型だが数値に入ってる 0:森, 1:海....
		// typeKei is cast straight to Data.KEITOU, so it must follow that enum's numbering; type 1
		// limits the list to fought characters.
		LoadData( sort, 1, (Data.KEITOU)typeKei, true );
	}
	// moto0はこの場にある研究対象かどうかのスワップ判定用
	public void LoadDataKenkyuuMoto( int[] motos, int posFirst, int moto0 = -1 ){
		// データを生成
		tableData = new List<ZknData>();
		// A null motos gives an empty list; moto0 is passed to every entry as ix0.
		if( motos != null ){ // 対象データがいくつかあるとき
            for (int i = 0, n = motos.Length; i < n; i++)
            {
                tableData.Add( new ZknData( motos[ i ], moto0 ) );
			}
		}

		// とりあえず再読込
		DelCellAll();
		// Unlike LoadData, passes posFirst to UpdateContents.
		UpdateContents( posFirst );
	}

	//////////////////////////////////
	// オーバーライド
	//////////////////////////////////
	protected override float CellSizeAtIndex( int index ){
		return SizeCellOfMons( tableData[ index ].spr );
	}

	/// <summary>
	/// Pixel width is bounds width times pixelsPerUnit, floored at 100; e.g. 0.64 units at 100 ppu
	/// gives 64, so 100 is returned, and a null sprite also gives 100.
	/// </summary>
	public static float SizeCellOfMons( Sprite spr ){
		if( spr == null ) return 100;

		// 幅（tableView.currentPageSize で親の幅だけ取れるから抜いておく）
		float sz = spr.bounds.size.x * spr.pixelsPerUnit;
		return sz > 100 ? sz : 100;
	}

	protected override void Awake(){
		base.Awake();
	}
	protected override void Start(){
		base.Start();
	}

	public void OnPressCell( ZknTableViewCell cell ){
		Util.Log( "ZknTableViewController#OnPressCell" );
		ToCell( cell.DataIndex, true );
	}
}
