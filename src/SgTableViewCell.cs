/*
 * Shows an SgData's number and name text and toggles the check mark on selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class SgTableViewCell : TableViewCell<SgData> {
	[SerializeField]
	Text txt0;
	[SerializeField]
	Text txt1;
	[SerializeField]
	Text txt2;

	[SerializeField]
	Image _checkMark;

	override public void UpdateContent(SgData itemData) {
		base.UpdateContent (itemData);

		txt0.text = itemData.strNo;
		txt1.text = itemData.str0;
	}

	override public void OnChgSel(bool sel) {
		_checkMark.gameObject.SetActive (sel);
	}
}
