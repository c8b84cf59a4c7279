/*
 * Treats a Text's authored content as a Data.g key and replaces it on Start. Calling Repaint again
 * passes the already translated text back as a key.
 */
using UnityEngine.UI;

public class TextLocalizer : UnityEngine.MonoBehaviour {
	public void Repaint() {
		Text text = base.GetComponent<Text> ();
		text.text = Data.g (text.text);
	}
		
	void Start () {
		this.Repaint ();
	}

	void Update () {
	}
}
