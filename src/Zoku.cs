/*
 * Shows an icon for a Data.ZOKU value: the image is hidden for none, and its sprite comes from
 * Data.ZokuSpr.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;				// StreamReader

public class Zoku : MonoBehaviour {
	[SerializeField] Image _imgZoku;
	[SerializeField] Sprite[] _sprZokus;

	public void View( Data.ZOKU zoku ){
		_imgZoku.gameObject.SetActive( zoku != Data.ZOKU.none );
		_imgZoku.sprite = Data.ZokuSpr( zoku );
	}

	void Start(){
	}
	void Update(){
	}
}
