using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Forwards mouse events on this object to Main; Init must run first.
/// </summary>
public class Gomi : MonoBehaviour
{
	private Main _main;

	public void Init( Main main) {
		_main = main;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnMouseEnter() {
		_main.SelGomiEnter();
	}
	
	void OnMouseExit() {
		_main.SelGomiExit();
	}

	void OnMouseDown() {
		_main.SelGomiDown();
	}
	
	void OnMouseUp() {
		_main.SelGomiUp();
	}
	
}
