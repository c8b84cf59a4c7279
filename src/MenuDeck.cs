/*
 * Lists one toggle row per save deck for a character. Awake hides every prebuilt row, and Init,
 * which must run first, activates one row per entry in Save.decks. View then refreshes each row,
 * and OnChgTgl forwards a row's toggle state to CampUnit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuDeck : MonoBehaviour {
	
	private ArrayList _rows;
	
	[SerializeField] MenuDeckRow[] _rowBases;

	int ixRow;
		
	void AddRow() {
		// Rows come from a fixed pool, so decks beyond the pool are logged and skipped.
		if ( ixRow >= _rowBases.Length) {
			print( "MenuTgl#AddTgl ERROR! suu="+ixRow);
			return;
		}
		MenuDeckRow row = _rowBases[ ixRow++];
		row.gameObject.SetActive( true);
		_rows.Add( row);
	}
	
	// 表示
	public void View( Chara chr) {
		for( int i=0; i < _rows.Count; i++) {
			(_rows[i] as MenuDeckRow).View( chr, i);
		}
		gameObject.SetActive( true);
	}

	// 非表示
	public void Hide() {
		gameObject.SetActive( false);
	}

	// デッキを変更した
	public void OnChgTgl( MenuDeckRow row) {
		int no = row._no;
		CampUnit.Instance.ChgDeck( no, row._tgl.isOn);
	}


//======//
// lib ///
	
	// 状態の初期化 他レイヤから最初に呼ばれる
	public void Init() {
		_rows = new ArrayList();
		
		int suu = Save.decks.Length;
		for ( int i=0; i < suu; i++) {
			AddRow();
		}
	}

//--- //
	void Awake() {
		// 最初は消しておく
		foreach( MenuDeckRow row in _rowBases) {
			row.gameObject.SetActive( false);
		}
		
		ixRow = 0;
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
    
	}
//-- //


}
