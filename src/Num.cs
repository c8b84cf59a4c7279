using UnityEngine;
using UnityEngine.UI;

public class Num : Token {
	private Text _txt;

	public void Init( string val)
	{
		_txt.text = val;
	}

	// 落ちるまでのアニメ
	public void Anim( float delay, float time)
	{
		// Weighted by battle speed; the fall's share, three quarters of the time, is weighted in Anim2.
		float timeFall = time - time / 4;
		delay = Save.GetWeightBtlFloat( delay);
		time = Save.GetWeightBtlFloat( time);
		
		_txt.enabled = false;
		
		// A quarter of the time rises 100 units; the remaining three quarters are passed to Anim2.
		iTween.MoveTo( gameObject, iTween.Hash(
			"y", Y + 100f,
			"delay", delay,
			"time", time / 4,
			"onstart", "StartAnim",
			"oncomplete", "Anim2",
			"oncompleteparams", timeFall));
	}
	
	void StartAnim() {
		_txt.enabled = true;
	}
	
	void Anim2( float time) {
		// With weight w, the fall lasts w*(3/4 time), as the rise lasts w*(time/4).
		time = Save.GetWeightBtlFloat( time);
		// Drops 100 units from where the rise ended, back to the start height, with a bounce.
		iTween.MoveTo( gameObject, iTween.Hash(
			"y", Y - 100f,
			"time", time,
			"easeType", "easeOutBounce",
			"oncomplete", "Anim3"));   
	}
	void Anim3() {
		// Ends inactive; reactivate and Init before reuse.
		gameObject.SetActive( false);
 	}

	
	
//----//
// lib
	void Awake() {
		if ( _txt == null) {
			_txt = transform.Find("Txt").gameObject.GetComponent<Text>();
		}
	}

	void Start () {
		
	}
	
	void Update () {
		
	}
}
