/*
 * Fills one item-list row from ItmData. The data's colour tints the sprite, so unobtained items
 * show black, and the image object is hidden when there is no sprite.
 */
using UnityEngine;
using UnityEngine.UI;

// 実装クラス
public class ItmTableViewCell : TableViewCell<ItmData>
{
	[SerializeField] private Image img;
	[SerializeField] private Text txt0;
	[SerializeField] private Text txt1;
	[SerializeField] private Text txt2;
	[SerializeField] private Image _checkMark;

	public override void UpdateContent(ItmData itemData)
	{
		base.UpdateContent(itemData);
		txt0.text = itemData.str0;
		txt1.text = itemData.str1;
		txt2.text = itemData.str2;
		
		img.sprite = itemData.spr;
		img.gameObject.SetActive( itemData.spr != null);
		img.SetNativeSize();
		
		img.color = itemData.col;
	}

	public override void OnChgSel( bool sel)
	{
		_checkMark.gameObject.SetActive( sel);
	}
}
