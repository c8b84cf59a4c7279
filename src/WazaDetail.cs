/*
 * Shows one waza's attack, CP cost, distance, zoku and pattern icon. Init must come first, and
 * View does nothing while noWaza is negative.
 */
using UnityEngine;
using UnityEngine.UI;

public class WazaDetail : MonoBehaviour {
	private static Color colCp = new Color (0.95f, 0.54f, 1);

	[SerializeField]
	private Text _txtAtk;
	[SerializeField]
	private Text _txtCp;
	[SerializeField]
	private Text _txtDst;
	[SerializeField]
	private Image _imgPtn;
	[SerializeField]
	private Sprite[] _sprPtn;
	[SerializeField]
	private Zoku zoku;

	private Chara chr;
	private Data.WazaInf inf;
	private int noWaza = -1;

	public void Init(Chara chr, int noWaza) {
		this.chr = chr;
		this.noWaza = noWaza;
		if (noWaza >= 0) {
			this.inf = Data.getWazaInf (noWaza);
		}
	}

	public void View() {
		if (noWaza < 0) {
			return;
		}

		_txtAtk.text = "" + inf.atk;
		if (inf.butsuri) {
			// Physical waza wrap the attack number in the btrof text.
			_txtAtk.text = Data.g ("btrof", _txtAtk.text);
		}
		
		_txtCp.text = "" + inf.mp;
		// CP turns red only when a Chara is given and its cp is below the cost. Without a Chara it
		// always uses colCp.
		if (chr != null && chr.cp < inf.mp) {
			_txtCp.color = Color.red;
		} else {
			_txtCp.color = colCp;
		}

		// Only distances 1 to 5 are shown. Any other value leaves the text empty.
		if (inf.dist <= 0 || inf.dist > 5) {
			_txtDst.text = string.Empty;
		} else {
			_txtDst.text = "" + inf.dist;
		}

		this.zoku.View (inf.zoku);

		if (inf.type == (int)Data.WAZA_TYPE.non) {
			_imgPtn.gameObject.SetActive (false);
		} else {
			// inf.type indexes _sprPtn directly, so the array must cover every type value other
			// than non.
			_imgPtn.sprite = this._sprPtn[inf.type];
			_imgPtn.gameObject.SetActive (true);
		}

		this.gameObject.SetActive (true);
	}

	public void Hide() {
		this.gameObject.SetActive (false);
	}

	void Awake() {
	}
	void Start () {
	}

	void Update () {
	}
}
