using UnityEngine;
using UnityEngine.UI;

public class Manager : MonoBehaviour
{
	// タイトル
	private Toggle _btnSound;

	public void ToggleSound()
	{
		Save.FlgSound = _btnSound.isOn;
	}

	/// <summary>
	/// Loads the save data before setting the toggle, so the toggle shows the saved sound setting.
	/// Setting isOn can fire the toggle's change event, which only writes the same value back
	/// through ToggleSound.
	/// </summary>
	protected void Init0()
	{
		// コンポーネントの取得
		_btnSound = GameObject.Find("BtnSound").GetComponent<Toggle>();

		// セーブデータのロード
		Save.LoadConfig();
		Save.LoadDt();

		// ボタンの初期値
		_btnSound.isOn = Save.FlgSound;

		// バージョンを表示
		Text verTxt = _btnSound.GetComponentInChildren<Text>();
		// With DBG on, the label reads "DBG." plus the version instead of "Ver.", so a debug build
		// can be told apart on screen.
		if( Util.DBG ){
			verTxt.text = "DBG." + Util.VER;
		}else{
			verTxt.text = "Ver." + Util.VER;
		}
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
