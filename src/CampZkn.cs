using UnityEngine;
using UnityEngine.UI;

public class CampZkn : MonoBehaviour , IChangeCell {

	// 図鑑テーブル
	[SerializeField] private ZknTableViewController _table;
	// 系統絞り込み
	[SerializeField] private MenuTgl _menuKei;
	[SerializeField] private KeitouInf _infKei;
	// 研究ボタン
	[SerializeField] private Btn _btn;

	// Menu index - 1: -1 = all lineages.
	private int _kei = -1;
	private int _ixPal = -1;

	// 0 = all, 1 + n = lineage n
	public void OnChgMenuKei(int ix) {
		Save.ZknMenuTgl = ix;
		_kei = ix - 1;
		InitTable();
	}

	public void OnClickBtn() {
		PopupKenkyuu.Show(_ixPal, new PopupBtnOptions{
			okButtonTitle = Data.g("modoru"),
			okButtonDelegate = (() => {
				// A research may have added a monster.
				InitTable();
				Camp.Instance.InitNewTabs();
			})
		});
	}

	public void Init() {
		Data.InitTableRect(_table);

		Data.SetTglKeitou(_menuKei);
		// The remembered filter is restored before the delegate is set.
		int ix = Save.ZknMenuTgl;
		if (ix > 0) {
			_menuKei.ChgTgl(ix);
		}
		_kei = ix - 1;
		_menuKei.SetChangeTglDelegate(() => {
			OnChgMenuKei(_menuKei._ixNow);
		});

		InitTable();
	}

	void InitTable() {
		_btn.StopBtn();
		_table.LoadData(0, 0, (Data.KEITOU)_kei);
		_table.SetChangeCellListener(this);
		_infKei.View(_kei);
	}

	void Start() {
		Init();
	}

	public void OnChangeCell(int ixCell) {
		_ixPal = _table.GetData(ixCell).ixPal;
		// Only a monster the row marks as researchable opens the research popup.
		if (Save.IsMaybeKenkyuu(Data.getChrInf(_ixPal), Data.KEITOU.all, false)) {
			_btn.StartBtn(Data.g("kqstt"), 0, 0);
		} else {
			_btn.StopBtn();
		}
	}
}
