/*
 * Shows up to four waza slots for a character, each made of a toggle, a row and a WazaDetail
 * panel, and reports which toggle is on. View fills the slots from the character or, when inf is
 * given, from its waza array; a negative index hides that slot. A separate open toggle, saved to
 * Save.FlgOpenBtlWaza, shows or hides every detail panel and sets the width either to the value
 * read in Awake or to half of it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Wazas : MonoBehaviour {
	[SerializeField] ToggleGroup _tglGroup;
	[SerializeField] Toggle[] _tgls;
	[SerializeField] WazaDetail[] _details;
	[SerializeField] GameObject _detailHead;
	[SerializeField] Toggle _tglOpen;
	[SerializeField] GameObject[] _rows;
	/// <summary>
	/// Width read once in Awake; opening restores it and closing halves it, so repeated closes
	/// never shrink the panel further.
	/// </summary>
	float _svW;

	public bool IsOn( int ix ){ return _tgls[ ix ].isOn; }
	/// <summary>
	/// Returns the first toggle that is on, or -1 when none is, as right after View.
	/// </summary>
	public int GetNowWaza(){
		for( int i = 0; i < _tgls.Length; i++ )
			if( IsOn( i ) ) return i;
		return -1;
	}
	public void Init(){
		_tglOpen.isOn = Save.FlgOpenBtlWaza;
	}
	public void Interactable( bool val ){
		for( int i = 0; i < 4; i++ ) _tgls[ i ].interactable = val;
	}
	/// <summary>
	/// Height becomes 180 whichever val is given; val only decides whether ContentSizeFitter is
	/// disabled.
	/// </summary>
	public void KoteiHeight( bool val ){
		GetComponent<ContentSizeFitter>().enabled = !val;
		SetDetailHeight( 180 );
	}

	//////////////////////////////////
	// public
	//////////////////////////////////
	public void View( Chara chr, Data.ChrInf inf = null ){ // 図鑑ではinfを使う
		_tglGroup.SetAllTogglesOff();

		for( int i = 0; i < 4; i++ ){
			_tgls[ i ].isOn = false;

			int ixWaza;
			if( inf == null ){
				ixWaza = chr.GetWaza( i );
			}
			else {
				ixWaza = inf.waza[ i ];
			}
			_details[ i ].Init( chr, ixWaza );

			if( ixWaza < 0 ){
				_tgls[ i ].enabled = false;
				_tgls[ i ].gameObject.SetActive( false );
				_rows[ i ].SetActive( false );
				_details[ i ].Hide();
				continue;
			}
			_tgls[ i ].enabled = true;
			_tgls[ i ].gameObject.SetActive( true );
			_rows[ i ].SetActive( true );
			if( _tglOpen.isOn ){
				_details[ i ].View();
			}

			Data.WazaInf wazaInf = Data.getWazaInf( ixWaza );
			// Needs a child named Label with a Text component, which then shows the waza name.
			Text txt = _tgls[ i ].transform.Find( "Label" ).GetComponent<Text>();
			txt.text = wazaInf.nm;
		}

		this.gameObject.SetActive( true );
	}
	public void Hide(){
		this.gameObject.SetActive( false );
	}
	void OpenDetail(){
		OpenDetailComp();
	}
	void OpenDetailComp(){
		_detailHead.SetActive( true );
		for( int i = 0; i < _details.Length; i++ ){
			_details[ i ].View();
		}
		SetDetailWidth( _svW );
	}
	void CloseDetail(){
		CloseDetailComp();
	}
	void CloseDetailComp(){
		_detailHead.SetActive( false );
		for( int i = 0; i < _details.Length; i++ ){
			_details[ i ].Hide();
		}
		SetDetailWidth( _svW / 2 );
	}
	void SetDetailWidth( float w ){
		var v = this.GetComponent<RectTransform>().sizeDelta;
		v.x = w;
		this.GetComponent<RectTransform>().sizeDelta = v;
	}
	void SetDetailHeight( float h ){
		var v = this.GetComponent<RectTransform>().sizeDelta;
		v.y = h;
		this.GetComponent<RectTransform>().sizeDelta = v;
	}

	void Awake(){
		Hide();
		_svW = this.GetComponent<RectTransform>().sizeDelta.x;
	}
	void Start(){
	}
	void Update(){
	}

	public void OnChgTglOpen(){
		ChgTglOpen();
		Save.FlgOpenBtlWaza = _tglOpen.isOn;
	}
	void ChgTglOpen(){
		if( _tglOpen.isOn ){
			OpenDetail();
		}
		else {
			CloseDetail();
		}
	}
}
