/*
 * Copies a QuestData's precomputed strings and colours into the row's Text fields and shows the
 * new badge. The clear background is picked by language.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestTableViewCell : TableViewCell<QuestData> {
	[SerializeField]
	Image imgBg;
	[SerializeField]
	Image imgBg2;

	[SerializeField]
	Text txtNo;
	[SerializeField]
	Text txtTitle;

	[SerializeField]
	Text txtSts;
	[SerializeField]
	Text txtEx;

	[SerializeField]
	Text txtCp;

	[SerializeField]
	Text txtLimit;
	[SerializeField]
	Text txtJkn;

	[SerializeField]
	Text txtSuuStg;

	[SerializeField]
	Image _checkMark;

	[SerializeField]
	GameObject _new;

	/// <summary>
	/// セルにアイテムデータを反映します
	/// TableViewCell#UpdateContentをオーバーライドして、
	/// 適宜、セルの状態を更新します
	/// </summary>
	/// <param name="itemData">セルに表示させるアイテムデータ</param>
	override public void UpdateContent(QuestData itemData) {
		base.UpdateContent (itemData);

		txtNo.text = itemData.strNo;
		txtTitle.text = itemData.qinf.nm;

		txtSts.text = itemData.strSts;
		txtSts.color = itemData.colSts;

		txtEx.text = itemData.qinf.ex;

		txtCp.text = itemData.strCp;

		txtLimit.text = itemData.strLimit;
		txtLimit.color = itemData.colLimit;

		txtJkn.text = itemData.strJkn;
		txtJkn.color = itemData.colJkn;

		txtSuuStg.text = itemData.strSuuStg;

		// The clear background uses imgBg for "jp" and imgBg2 for any other language. At most one
		// of them is active.
		_new.gameObject.SetActive (itemData.isNew);

		if (Util.getLang () == "jp") {
			imgBg.gameObject.SetActive (itemData.isClr);
			imgBg2.gameObject.SetActive (false);
		} else {
			imgBg.gameObject.SetActive (false);
			imgBg2.gameObject.SetActive (itemData.isClr);
		}
	}

	/// <summary>
	/// Selection only toggles the check mark.
	/// </summary>
	override public void OnChgSel(bool sel) {
		_checkMark.gameObject.SetActive (sel);
	}
}
