/*
 * Fills one stage-list row from a StgData: three texts and an optional sprite, whose image object
 * is hidden when the sprite is null. OnChgSel shows the check mark only on the selected row.
 */
using UnityEngine;
using UnityEngine.UI;

// 実装クラス
public class BtlTableViewCell : TableViewCell<StgData>
{
	[SerializeField] private Image img;
	[SerializeField] private Text txtTop;
	[SerializeField] private Text txtLv;
	[SerializeField] private Text txtBottom;
	[SerializeField] private Image _checkMark;

	public override void UpdateContent(StgData itemData)
	{
		base.UpdateContent(itemData);
		txtTop.text = itemData.strTop;
		txtLv.text = itemData.strLv;
		txtBottom.text = itemData.strBottom;
		
		img.sprite = itemData.spr;
		img.gameObject.SetActive( itemData.spr != null);
		img.SetNativeSize();
	}

	public override void OnChgSel( bool sel)
	{
		_checkMark.gameObject.SetActive( sel);
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
