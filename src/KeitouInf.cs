using UnityEngine;
using UnityEngine.UI;

public class KeitouInf : SuuPerInf {
	
	public void View( int keitou)
	{
		// A negative keitou means every entry, so the total is Data.SuuZkn.
		int suu = ( keitou < 0) ? Data.SuuZkn : Data.SuuKei( keitou);
		// Still cast when negative; the value is then used only for the encounter count.
		Data.KEITOU keit = (Data.KEITOU)keitou;
		int cnt = Save.SuuKeitou( keit);   // 出会い数
		
		View(
			( keitou < 0) ? Data.g("znkt") : Data.g("ktof",Data.KEITOU_NAME[keitou]),
			cnt,
			suu,
			" " + Data.g("shu"));
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
