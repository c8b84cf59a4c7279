/*
 * Wraps a UI button: StartBtn sets its label, places it at an offset from its parent's position
 * and shows it; StopBtn hides it; SetInteractive toggles the Button component.
 */
using UnityEngine;
using UnityEngine.UI;

public class Btn : MonoBehaviour {
	
	public void StartBtn( string str, float x=0, float y=0) {
		SetText( str);
		SetUIPos( transform, x,y);
		gameObject.SetActive( true);
	}

	public void SetText( string str) {
		Text txt = transform.Find("Text").GetComponent<Text>();
		txt.text = str;
	}

	public void StopBtn() {
		gameObject.SetActive( false);
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void SetUIPos( Transform tran, float x, float y) {
		// Offsets are added in world space, and z becomes 0.
		tran.position = new Vector3( tran.parent.transform.position.x + x, tran.parent.transform.position.y + y);
	}

	public void SetInteractive( bool val)
	{
		Button btn = GetComponent<Button>();
		btn.interactable = val;
	}
}
