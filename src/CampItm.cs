/*
 * Item tab of the camp, with a table of items, a detail panel for the selected one and an action
 * button. Selecting a row fills the panel through OnChangeCell. The button either jumps to the
 * battle tab at the stage where the item is found, or, for the elixir, offers a reward video that
 * adds elixirs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampItm : MonoBehaviour , IChangeCell {
	
	// テーブルビュー
	[SerializeField] private ItmTableViewController _table;
	
	[SerializeField] private GameObject _inf;
	
	
	[SerializeField] private Text _txtNo;
	[SerializeField] private Text _txtNm;
	[SerializeField] private Image _img;
	
	[SerializeField] private Text _txtSuu;
	[SerializeField] private Text _txtPlace;
	[SerializeField] private GameObject _ex;
	[SerializeField] private Text _txtEx;
	[SerializeField] private GameObject[] _contents;
	[SerializeField] private Toggle[] _tabs;
	
	[SerializeField] private CampBtl _campBtl;
	[SerializeField] private GameObject _btn;

	public void OnChgTab(int ix){
		_contents[ix].SetActive(_tabs[ix].isOn);
		if(_tabs[ix].isOn){
			AppSound.playSe(AppSound.SE_ON);
		}
	}

	public void OnClickBtn() {
		ItmData data = _table.GetData(_table.GetCelIx());
		// The elixir has no stage to jump to; its button offers the reward video instead.
		if(data.ix == Data.NO_ITM_ELIX){
			BuyItm();
			return;
		}
		// Other items switch Camp to the battle tab, then GoAreaStg selects the area and stage
		// from GetItmPlace. With no place, only the tab changes.
		Camp.Instance.ChgTab(0);
		int[] place = Data.GetItmPlace(data.ix);
		if(place != null){
			_campBtl.GoAreaStg(place[0], place[1]);
		}
	}

	public void Init () {
		_table.LoadData ();

		_table.SetChangeCellListener(this);
	}

	private void Start () {
		Init ();
	}
	
	private void Update () {
		
	}
	
	public void OnChangeCell (int ixCell) {

		ItmData data = _table.GetData (ixCell);
		Data.ItmInf itmInf = Data.getItmInf(data.ix);

		// Type 0 and the default types point to where the item is found. Type 2 uses the elixir
		// count and hides the button once that count reaches MAX_SUU_ITM.
		if(Save.SumiItm0(data.ix)){
			
			_txtNo.text = "No." + itmInf.no;
			_txtNm.text = itmInf.nm;
			_img.sprite = Data.GetSprItm(itmInf.img);
			_txtSuu.text = Data.g("sjsuu", new string[]{ string.Empty + Save.SuuItm0(data.ix) });
			
			_btn.SetActive(true);
			switch(itmInf.type){
			case 0:
				_txtEx.text = Data.g("itmex0");
				_txtPlace.text = Data.StrItmPlace(data.ix);
				_btn.transform.Find("Text").GetComponent<Text>().text = Data.g("toitmara");
				break;
			case 2:
				_txtEx.text = Data.g("itmex2", new string[]{string.Empty+5});
				_txtPlace.text = "---";
				if(Save.SuuItm0(Data.NO_ITM_ELIX) >= Data.MAX_SUU_ITM){
					_btn.SetActive(false);
				}
				else{
					_btn.transform.Find("Text").GetComponent<Text>().text = Data.g("goadd");
				}
				break;
			default:
				string nmKeito = Data.KEITOU_NAME[Data.GetIxKeiByItm(Save.KeiItm(data.ix))];
				_txtEx.text = Data.g("itmex1", new string[]{ nmKeito });
				_txtPlace.text = Data.StrItmPlace(data.ix);
				_btn.transform.Find("Text").GetComponent<Text>().text = Data.g("toitmara");
				break;
			}
			
			_inf.SetActive(true);
		}
		else{
			switch(itmInf.type){
			case 2:
				_txtEx.text = Data.g("itmmada2");
				_btn.transform.Find("Text").GetComponent<Text>().text = Data.g("goadd");
				break;
			default:
				_txtEx.text = Data.g("itmmada");
				break;
			}
			_inf.SetActive(false);
			// The elixir's add button stays: a video gives the first ones.
			_btn.SetActive(itmInf.type == 2);
		}
	}

	private void BuyItm() {
		AlertViewController.Show(Data.g("add"), Data.g("rwdelxex"), new AlertViewOptions{
			cancelButtonTitle = Data.g("cnsl"),
			cancelButtonDelegate = (() => {

			}),
			okButtonTitle = Data.g("lkmv"),
			okButtonDelegate = (() => {
				GoReward();
			})
		});
	}

	/// <summary>
	/// The table is reloaded and the current row re-selected, so the count and button state reflect
	/// the new total.
	/// </summary>
	private void AddItm(int suu) {
		Save.AddItm(Data.NO_ITM_ELIX, suu);
		Save.SaveDt();
		// ﾃｰﾌﾞﾙを作り直すのが面倒なのでソフトリロード
		_table.LoadData ();
		OnChangeCell(_table.GetCelIx());
	}
	
	public void GoReward() {
		GoReward(() => {
			// Adds 1 to 4 elixirs, because Random.Range with ints excludes 5, capped at the room
			// left: with MAX_SUU_ITM at 10 and 8 held, at most 2.
			int suu = Mathf.Min(Data.MAX_SUU_ITM - Save.SuuItm0(Data.NO_ITM_ELIX), Random.Range(1, 5));
			AddItm(suu);
			AlertViewController.Show(Data.g("omdt"), Data.g("rwdelxok", new string[]{ string.Empty+suu }));
		});
	}

	// The reward video; ok runs when it was watched to the end (also CampUnit's slot reward).
	public static void GoReward(System.Action ok) {
		Camp.Instance.StartLoading(0f, 1f, 1f);
		// The loading cover is removed when a result arrives, or at once when DisplayReward
		// returns false.
		if (AdMobManager.DisplayReward(
			(res)=>{
				Camp.Instance.StopLoading();
				switch(res){
				case AdMobManager.RESULT_REWARD.cancel:
					AlertViewController.Show(Data.g("rwdsbj"), Data.g("rwdmsg"));
					break;
				case AdMobManager.RESULT_REWARD.notready:
				default:
					AlertViewController.Show(Data.g("err"), Data.g("rwdmsg2"));
					break;
				case AdMobManager.RESULT_REWARD.ok:
					ok();
					break;
				}
			}
		)) {
		} else {
			Camp.Instance.StopLoading();
		}
	}

}
