/*
 * Holds one row of the sg list: its index, a one-based number and a name. The name stays a
 * placeholder text unless sg is non-negative and Save.SumiSg reports it.
 */
using UnityEngine;

public class SgData {
	public int ix;
	public string strNo;
	public string str0;
	public Color col;

	public SgData(int sg, int srtNo) {
		this.ix = sg;
		this.strNo = "No." + srtNo;
		this.str0 = Data.g ("hatena5");

		if (sg < 0) {
			return;
		}
		if (Save.SumiSg (sg)) {
			this.str0 = Data.SgNm (sg);
		}
	}
}
