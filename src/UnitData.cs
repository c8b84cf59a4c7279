/*
 * Builds one unit-table row: a reward slot, an empty pal slot, or a pal with its sprite, name,
 * level and deck flags.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テーブルビューで使用するデータ
/// </summary>
public class UnitData {
	public string strTop;
	public string strBottom;
	public Sprite spr;
	public bool isOn = false;
	public int ixPal;

	/// <summary>
	/// One entry per Save.decks entry, left empty unless the pal is in that deck. The cell tests
	/// for empty strings.
	/// </summary>
	public string[] txtDecks;  // F1 F2 F3 F4

	/// <summary>
	/// Row position in the table, used by OnPressCell to select the row.
	/// </summary>
	public int ixPos;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UnitData(int ixPal, int ix, bool isReward = false) {
		this.ixPal = ixPal;
		this.ixPos = ix;

		txtDecks = new string[Save.decks.Length];
		for (int i = 0; i < txtDecks.Length; i++) {
			txtDecks [i] = string.Empty;
		}

		if (isReward) {
			spr = null;
			strTop = string.Empty;
			strBottom = Data.g ("wkaddsbj");
		} else  {
			Chara chr = Save.pals [ixPal];
			if (chr == null) {
				spr = null;
				strTop = Data.g ("skcan2");
				strBottom = string.Empty;
			} else {
				Data.ChrInf inf = Data.getChrInf (chr.kind);
				spr = Monster.GetSprMons (inf.img);
				strTop = inf.nm;
				strBottom = "LV " + chr.StrLv ();

				// SetDecks runs before the IsDeck checks, which read the deck state it prepares.
				chr.SetDecks (ixPal);
				for (int i = 0; i < txtDecks.Length; i++) {
					if (chr.IsDeck (i)) {
						txtDecks [i] = Data.g ("deckno", "" + (i + 1));
					}
				}
			}
		}
	}
}
