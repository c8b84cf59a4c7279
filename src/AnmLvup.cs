/*
 * Shows a label that rises 50 units and fades out, then deactivates itself. Init sets the text,
 * and Anim drives both effects through iTween, whose callbacks StartAnim, UpdateFade and Anim3 are
 * reached by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnmLvup : Token {
	private Text _txt;
	
	private float svX;
	private float svY;

//--- Init ---//

	public void Init( string val)
	{
		_txt.text = val; // LV up
	}

//--- Anim ---//
	// 上昇してフェードアウトするアニメ。あらかじめInitしておくこと。
	public void Anim( float delay, float time)
	{
		delay = Save.GetWeightBtlFloat( delay);
		time = Save.GetWeightBtlFloat( time);
		
		Color col = _txt.color;
		col.a = 1;
		_txt.color = col;
		// The text stays hidden through the delay, and StartAnim shows it once the rise begins,
		// with alpha already reset to 1.
		_txt.enabled = false;
		
		// 開始位置を記録
		svX = X;
		// StartAnim moves the label back to this point when the rise begins.
		svY = Y;
		
		// ゆっくり上昇
		iTween.MoveTo( gameObject, iTween.Hash(
			"y", Y + 50f,
			"delay", delay,
			"time", time,
			"onstart", "StartAnim"));
		
		// time/2 から フェードアウト
		iTween.ValueTo( gameObject, iTween.Hash(
			"time", time/2,
			"delay", delay + time/2,
			"from", 1,
			"to", 0,
			"onupdate", "UpdateFade",
			"oncomplete", "Anim3"));
	}
	void Anim3() {
		gameObject.SetActive( false);
	}

	void StartAnim() {
		X = svX;
		Y = svY;
		_txt.enabled = true;
	}

//--- Update ---//
	void UpdateFade( float val) {
		Color col = _txt.color;
		col.a = val;
		_txt.color = col;
	}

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
