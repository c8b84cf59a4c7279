/*
 * Shows a UnitData row: texts, a sprite hidden when absent, and a deck summary. It keeps the row's
 * pal and position for the controller's press handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitTableViewCell : TableViewCell<UnitData> {
	[SerializeField]
	public Image img;
	[SerializeField]
	Text txtTop;
	[SerializeField]
	Text txtBottom;
	[SerializeField]
	Text[] txtDeck;	// F1 F2 F3 F4

	[SerializeField]
	Image _checkMark;

	public int ixPal;
	public int ixPos;

	/// <summary>
	/// セルにアイテムデータを反映します
	/// TableViewCell#UpdateContentをオーバーライドして、
	/// 適宜、セルの状態を更新します
	/// </summary>
	/// <param name="itemData">セルに表示させるアイテムデータ</param>
	override public void UpdateContent(UnitData itemData) {
		base.UpdateContent (itemData);

		txtTop.text = itemData.strTop;
		txtBottom.text = itemData.strBottom;

		this.img.sprite = itemData.spr;
		this.img.gameObject.SetActive (itemData.spr != null);
		// SetNativeSize makes the image follow the sprite's own size, which the controller's row
		// height is also based on.
		this.img.SetNativeSize ();

		// Joins the one-based numbers of non-empty deck entries, so entries 0 and 2 give "1,3"
		// inside the deckno text.
		string strDeck = string.Empty;
		for (int i = 0; i < itemData.txtDecks.Length; i++) {
			if (itemData.txtDecks [i].Length == 0) {
				continue;
			}
			if (strDeck.Length > 0) {
				strDeck += ",";
			}
			strDeck = strDeck + (i + 1);
		}
		if (strDeck.Length > 0) {
			txtDeck [0].text = Data.g ("deckno", strDeck);
		} else {
			txtDeck [0].text = string.Empty;
		}

		this.ixPal = itemData.ixPal;
		this.ixPos = itemData.ixPos;
	}

	override public void OnChgSel(bool sel) {
		_checkMark.gameObject.SetActive (sel);
	}

	public void OnClickBtn() {
	}
}
