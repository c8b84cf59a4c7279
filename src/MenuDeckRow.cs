/*
 * One deck line: it shows the deck's fill count, in red when the deck is full, and a toggle to put
 * the character into that deck or take it out.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuDeckRow : MonoBehaviour {

	[SerializeField] public Text _txt;
	[SerializeField] public Text _txtTgl;
	[SerializeField] public Toggle _tgl;

	public int _no;

	public void View( Chara chr, int no) {
		_no = no;

		int suu = Save.GetSuuOfDeck( no);
		_txt.text = Data.g("deckno",( no+1).ToString()) + " (" + suu + "/" + Save.decks[ no].Length + ")";
		_txt.color = ( suu < Save.decks[ no].Length) ? Color.white : Color.red;

		bool tgled = chr.IsDeck( no);
		_tgl.enabled = true;
		if ( tgled) {
			_tgl.isOn = true;
			_txtTgl.text = Data.g("dckout");
		} else {
			_tgl.isOn = false;
			if ( suu < Save.decks[ no].Length) {
				_txtTgl.text = Data.g("dckin");
			} else {
				_txtTgl.text = "FULL";
				_tgl.enabled = false;
			}
		}
	}
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
