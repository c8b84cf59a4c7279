/*
 * List cell view that copies a ZknData into its texts and image, hides the image when the sprite
 * is null, and restyles the middle line when isErr is set. FitImg sets the cell width from a
 * sprite through ZknTableViewController.SizeCellOfMons, so cell and list use the same width rule,
 * and OnChgSel shows the check mark only while selected.
 */
using UnityEngine;
using UnityEngine.UI;

using FluffyUnderware.DevTools.Extensions;

public class ZknTableViewCell : TableViewCell<ZknData> {
	[SerializeField] public Image _img;
	[SerializeField] Text txtTop;
	[SerializeField] Text txtMiddle;
	[SerializeField] Text txtBottom;
	[SerializeField] Text txtBottomRight;
	[SerializeField] Image _checkMark; // チェックマーク

	public override void UpdateContent( ZknData itemData ){
		base.UpdateContent( itemData );

		txtTop.text = itemData.strTop;
		txtMiddle.text = itemData.strMiddle;
		txtBottom.text = itemData.strBottom;
		// txtBottomRight may be left unassigned; it is skipped when null.
		if( txtBottomRight != null ) txtBottomRight.text = itemData.strBottomRight;
		_img.sprite = itemData.spr;
		_img.gameObject.SetActive( itemData.spr != null );
		// Resizes the image to the sprite's own pixel size; with a null sprite the image is
		// already hidden.
		_img.SetNativeSize();
		_img.color = itemData.col;

		txtMiddle.color = itemData.isErr ? Color.red: itemData.colMiddle; // エラー文字
		txtMiddle.fontSize = itemData.isErr ? 20 : 14;
		Outline outl = txtMiddle.GetComponent<Outline>();
		outl.effectColor = itemData.isErr ? Color.white: Color.black;
	}
	public void FitImg( Sprite spr ){
		float sz = ZknTableViewController.SizeCellOfMons( spr );
		Util.SetW( this.gameObject, sz );
	}

	//////////////////////////////////
	// MonoBehaviour methods.
	//////////////////////////////////
	void Start() {}
	void Update() {}

	public override void OnChgSel( bool sel ){
		_checkMark.gameObject.SetActive( sel );
	}
}
