/*
 * Builds one stage-list row. A noStg of -2 is the survival entry with its record. A stage whose
 * previous stage has no wins shows "???"; otherwise its level is its wins plus one, with a
 * completion mark at Save.SUU_LV_STG wins.
 */
using UnityEngine;

// ステージ一覧の1行分のデータ
public class StgData
{
	public string strTop;
	public string strLv;
	public string strBottom;
	public Sprite spr;
	public int noStg;

	public StgData( int area, int noStg)
	{
		this.noStg = noStg;
		strBottom = "";

		if ( noStg == -2) {
			strTop = Data.g("svl");
			strLv = Data.g("svlrec");
			strBottom = Save.StrRen( Save.survs[ area]);
			return;
		}

		if ( noStg > 0 && Save.areas[ area][ noStg-1].suuWin == 0) {
			strTop = "???";
			strLv = "";
		} else {
			strTop = Data.g("stgof", "" + ( noStg+1));
			strLv = Data.g("lvof", Chara.StrLv( Save.areas[ area][ noStg].suuWin + 1));
			if ( Save.areas[ area][ noStg].suuWin >= Save.SUU_LV_STG) {
				strBottom = Data.g("cmpmk");
			}
		}
	}
}
