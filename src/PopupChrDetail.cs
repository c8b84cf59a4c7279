/*
 * Opens a character detail popup. Show stores the character in a static field and loads the prefab
 * once. Start then initialises the StsManager, disables its waza selection and calls ViewSts and
 * ViewWaza for that character.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChrDetail : PopupBase {

	public static PopupBase Show( Chara chr, PopupBtnOptions options=null ) {
		_chr = chr;
		
		if (prefab == null) {
			prefab = Resources.Load("Prefabs/UI/PopupChrDetail") as GameObject;
		}
		return Show(prefab, options);
	}
	
	// Use this for initialization
	void Start () {
		if ( _sts == null) {
			_sts = GetComponentInChildren<StsManager>();
		}
		if ( _sts == null) {
			return;
		}

		_sts.InitSts();
		_sts.SetEnableWazas( false);
		
		if ( _chr != null) {
			_sts.ViewSts( _chr);
			_sts.ViewWaza( _chr);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

//---//
	
	private static GameObject prefab = null;
	
	private static StsManager _sts;
	
	private static Chara _chr;
}
