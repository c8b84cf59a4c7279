/*
 * Spinning marker that forwards mouse enter, exit, down and up to its Mas, so Init must set the
 * Mas first. Rotation starts in Start and turns 5 degrees per physics step while _isRotate is set.
 */
using UnityEngine;

public class Target : MonoBehaviour {
	private Mas _mas;
	
	private const float SPD_ROTATE = 5f;
	private bool _isRotate;


	public void Init( Mas mas) {
		_mas = mas;
	}

	public void StartRotate() {
		_isRotate = true;
	}

	public void StopRotate() {
		_isRotate = false;
	}

	// Use this for initialization
	void Start () {
		StartRotate();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void FixedUpdate() {
		if (_isRotate) {
			gameObject.transform.Rotate(0, 0, SPD_ROTATE);
		}
	}

	void OnMouseEnter() {
		_mas.MouseEnter();
	}
	
	void OnMouseExit() {
		_mas.MouseExit();
	}

	void OnMouseDown() {
		_mas.MouseDown();
	}
	
	void OnMouseUp() {
		_mas.MouseUp();
	}


}
