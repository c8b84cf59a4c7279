/*
 * Precomputes the text and colours that one quest row shows, reading Save.quests[qno] and its
 * QuestInf once, so the cell only copies fields.
 */
using UnityEngine;

public class QuestData {
	public int qno;
	public string strNo;
	public Data.QINF qinf;

	public string strSts;
	public Color colSts;

	public string strCp;

	public string strLimit;
	public Color colLimit;

	public string strJkn;
	public Color colJkn;

	public string strSuuStg;

	public bool isNew = false;
	public bool isClr = false;

	public QuestData(int qno) {
		this.qno = qno;
		Save.Quest quest = Save.quests [qno];
		this.qinf = Save.QuestInf(quest);
		this.strNo = "No." + qinf.no;

		// Status order: never played marks isNew with no text. Otherwise a win shows the clear
		// text in green. Otherwise more than one suuHassei shows the replay text in cyan. In any
		// other case the text is empty and colSts stays the default colour.
		strSts = string.Empty;
		if (quest.suu == 0) {
			isNew = true;
		} else if (quest.sts == Save.QSTS.win) {
			strSts = Data.g ("clr");
			colSts = Color.green;
			isClr = true;
		} else if (quest.suuHassei > 1) {
			strSts = Data.g ("rply");
			colSts = Color.cyan;
		}

		strCp = Data.g ("fstbns", qinf.cp.ToString ());

		strLimit = string.Empty;
		colLimit = Color.green;

		if (qinf.isJknCost ()) {
			strJkn = Data.g ("qstjkn1", qinf.jkn.ToString ());
		} else if(qinf.isJknLv()) {
			// jkn is stored negative for this condition, so -5 is shown as 5.
			strJkn = Data.g ("qstjkn2", (-qinf.jkn).ToString());
		} else if (qinf.isJknOnly()) {
			strJkn = Data.g ("qstjkn3");
		} else {
			strJkn = Data.g ("qstjkn0");
		}
		colJkn = Color.green;

		strSuuStg = Data.g ("qststg", qinf.suuRound.ToString());
	}
}
