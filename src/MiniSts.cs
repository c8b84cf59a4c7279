/*
 * Small status overlay with an HP slider and a level text. Awake finds both by child name and
 * hides them. AnimHp tweens the slider between two values, scaled by battle speed, and shows the
 * bar when the tween starts. The class also hands out its Num and AnmLvup children.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniSts : ViewController {
	private Slider _barHp;
	
	[SerializeField] Num _num;
	[SerializeField] AnmLvup _lvup;

	private Text _txtLv;
	
	// HP関連

	// とりあえずHPを見える状態に変更
	public void ViewHp() {
		_barHp.gameObject.SetActive( true);
	}
	
	// とりあえずHPを見えない状態に変更
	public void HideHp() {
		_barHp.gameObject.SetActive( false);
	}
	
	// HPゲージを直接セット(0~1)
	public void SetHp( float val)
	{
		_barHp.value = val;
	}
	
	public Num getNum() {
		return _num;
	}

	public AnmLvup getLvup() {
		return _lvup;
	}
	
	// HPゲージ変化アニメ
	public void AnimHp( float from, float to, float delay, float time) {
		delay = Save.GetWeightBtlFloat( delay);
		time = Save.GetWeightBtlFloat( time);
		
		iTween.ValueTo( gameObject,
			iTween.Hash(
				"delay", delay,
				"time", time,
				"from", from,
				"to", to,
				"onstart", "StartAnimHp",
				"onupdate", "UpdateAnimHp",
				"oncomplete", "CompleteAnimHp",
				"oncompleteparams", to));
	}
	void StartAnimHp() {
		ViewHp();
	}
	void UpdateAnimHp(float val) {
		SetHp( val);
	}
	/// <summary>
	/// Sets the target passed through oncompleteparams, so the bar ends exactly on it.
	/// </summary>
	void CompleteAnimHp( float val) {    // 確実に値をセット
		SetHp( val);
	}

	
//----//
// レベル
	public void ViewLv() {
		_txtLv.gameObject.SetActive( true);
	}
	public void HideLv() {
		_txtLv.gameObject.SetActive( false);
	}

	public void SetLv( string val, int hosei)
	{
		// With hosei 3 the text is the "extrof" string for 3 followed by val; with zero or less it
		// is "LV " followed by val.
		string strEx = ( hosei>0) ? Data.g("extrof", hosei.ToString()) : "LV ";
		_txtLv.text = strEx + val;
	}
	
//---//
	void Awake() {
		// HP
		GameObject hpUi = transform.Find("BarHp").gameObject;
		_barHp = hpUi.GetComponent<Slider>();
		HideHp();

		// LV
		GameObject lvUi = transform.Find("TxtLv").gameObject;
		_txtLv = lvUi.GetComponent<Text>();
		HideLv();
	}
	
    void Start () {
        
    }
    
    void Update () {
        
    }
}
