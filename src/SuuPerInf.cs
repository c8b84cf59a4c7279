/*
 * Shows a heading, a "suu / suuAll" count with an optional unit, and Util.GetPer's percentage of
 * the two. View("x", 3, 10) shows "3 / 10".
 */
using UnityEngine;
using UnityEngine.UI;

public class SuuPerInf : MonoBehaviour {
	[SerializeField]
	protected Text _txtHead;
	[SerializeField]
	protected Text _txtSuu;
	[SerializeField]
	protected Text _txtPar;

	public void View(string str, int suu, int suuAll, string tani = "") {
		this._txtHead.text = str;
		this._txtSuu.text = "" + suu + " / " + suuAll + tani;
		this._txtPar.text = Util.GetPer (suu, suuAll);
	}
	void Start () {
	}
	
	void Update () {
	}
}
