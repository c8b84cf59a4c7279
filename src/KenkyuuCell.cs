/*
 * Displays one entry as a sprite and three text lines. A null sprite hides the image object;
 * otherwise the image is resized to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class KenkyuuCell : MonoBehaviour {

	[SerializeField] public Image _img;

	[SerializeField] Text _txtTop;
	[SerializeField] Text _txtMiddle;
	[SerializeField] Text _txtBottom;
	
	public void View( Sprite spr, string strTop, string strMiddle, string strBottom)
	{
		_img.sprite = spr;
		_img.gameObject.SetActive( spr != null);
		_img.SetNativeSize();

		_txtTop.text = strTop;
		_txtMiddle.text = strMiddle;
		_txtBottom.text = strBottom;
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
