/*
 * Makes the object hop over and over while it is enabled: a coroutine raises it NY units over 0.3
 * s, waits, then drops it back with a bounce over 1 s, so each cycle takes 2.4 s. InitAnim stops
 * running tweens and keeps the resting height.
 */
using UnityEngine;
using System.Collections;

public class AnmNew : MonoBehaviour {
	private float _svY = 0;
	private bool _sumiSv = false;

	private float NY = 8;
	
	// Use this for initialization
	void OnEnable() {
		StartCoroutine("AnmProc");
	}
	
	// Use this for initialization
	void Start () {
		InitAnim();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	IEnumerator AnmProc() {
		while( true ) {
			Anim0 ();
			yield return new WaitForSeconds( 0.4f );
			Anim ();
			yield return new WaitForSeconds( 2f );
		}
	}
	
	public void InitAnim() {
		iTween.Stop(gameObject);
		// The first call only saves the height; later calls snap back to it and undo any partial
		// hop.
		if(!_sumiSv) {
			_svY = gameObject.transform.position.y;
			_sumiSv = true;
		}
		else {
			Vector3 v = gameObject.transform.position;
			v.y = _svY;
			gameObject.transform.position = v;
		}
	}
	
	public void Anim0() {
		iTween.MoveBy(gameObject, iTween.Hash(
				   "time", 0.3f, "y", NY, "easeType", "easeOutSine"
		));
	}
	
	public void Anim() {
		iTween.MoveBy(gameObject, iTween.Hash(
				   "time", 1f, "y", -NY, "easeType", "easeOutBounce"
		));
	}
}
