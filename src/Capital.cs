using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Redraws only when Repaint is called, so it goes stale after Save.Capital changes until then.
/// </summary>
public class Capital : MonoBehaviour {

	[SerializeField] Text _txt;
	
	public void Repaint()
	{
		_txt.text = "" + Save.Capital;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
