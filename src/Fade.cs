/*
 * Full-screen overlay whose alpha is animated by iTween. FadeIn stops any running value tween,
 * then tweens alpha from "from" to "to" over tm seconds, and the overlay is deactivated only if it
 * ends fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

// フェードスクリーン
public class Fade : MonoBehaviour {
	[SerializeField] Image _overlay;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
//========//
// 暗転から
	public void FadeIn( float tm=0.5f, float from=1, float to=0)
	{
		Util.Log( "FadeIn active=" + gameObject.activeSelf + " col=" + _overlay.color.a);
		
		iTween.Stop( gameObject, "value");
		
		// 暗転からだんだん
		iTween.ValueTo (
			gameObject,
			iTween.Hash(
				"time", tm,
				"from", from,
				"to", to,
				"onupdate", "UpdateFade",
				"oncomplete", "CompleteFadeIn"));

		// fadeを出す
		gameObject.SetActive(true);
		
	}

	void UpdateFade( float val)
	{
		Color col = _overlay.color;
		col.a = val;
		_overlay.color = col;
	}

	void CompleteFadeIn()
	{
		// A fade that ends above zero alpha leaves the overlay active, so Stoppable then reports
		// true.
		if ( _overlay.color.a == 0) {
			gameObject.SetActive( false);
		}
	}
	
	
//===========//
// lib

	public bool Stoppable()
	{
		return gameObject.activeSelf;
	}
}
