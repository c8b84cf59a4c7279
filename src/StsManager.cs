/*
 * Gives battle code one place to show, hide and init the StsBtl and Wazas components it
 * references.
 */
using UnityEngine;

public class StsManager : MonoBehaviour {
	[SerializeField]
	private StsBtl _sts0;

	[SerializeField]
	private Wazas _wazas;

	public void ViewSts(Chara chr) {
		this._sts0.View(chr);
	}
	public void HideSts() {
		this._sts0.Hide ();
	}

	/// <summary>
	/// Passes the Chara with no ChrInf, the reverse of the popup's Wazas.View(null, inf) call.
	/// </summary>
	public void ViewWaza(Chara chr) {
		_wazas.View (chr, null);
	}
	public void HideWaza() {
		_wazas.Hide ();
	}
	public void SetEnableWazas(bool val) {
		_wazas.Interactable (val);
	}
		
	public void InitSts() {
		_sts0.Init ();
		_wazas.Init ();
	}

	void Start () {
	}

	void Update () {
	}
}
