/*
 * Runs a stage-select screen for area 0. Start loads data and the save, fills the table and
 * registers this object for cell changes. Picking a row stores its stage number, and OnClickBtn
 * starts a battle on it. OnClickBtn1 asks for confirmation, then clears and saves the data and
 * returns to Camp.
 */
using UnityEngine;
using UnityEngine.UI;

public class DbgBtlMission : MonoBehaviour, IChangeCell
{
	private void ViewDbg()
	{
	}

	public void OnClickBtn()
	{
		// Chained assignment sets both deck and area to 0 before the battle loads.
		Main._deck = (Main._area = 0);
		Main._noStg = this._ixNow;
		Application.LoadLevel("Battle");
	}

	public void OnClickBtn1()
	{
		AlertViewController.Show("最初から", "本当によろしいですか？", new AlertViewOptions
		{
			cancelButtonTitle = "いいえ",
			cancelButtonDelegate = delegate
			{
			},
			okButtonTitle = "はい",
			okButtonDelegate = delegate
			{
				Save.ClearDt();
				Save.SaveDt();
				Application.LoadLevel("Camp");
			}
		});
	}

	private void Start()
	{
		// Nothing has loaded the data and the save when this scene starts on its own.
		Data.Load();
		Save.Init();
		Save.LoadDt();
		ViewDbg();
		_table.LoadData(0, false);
		_table.SetChangeCellListener(this);
		_capital.Repaint();
	}

	private void Update()
	{
	}

	public void OnChangeCell(int ixCell)
	{
		StgData data = _table.GetData(ixCell);
		_ixNow = data.noStg;
		// A stage opens once the stage before it has a win, and stage 0 is always open; for
		// example, stage 3 needs Save.areas[0][2].suuWin to be non-zero.
		if (_ixNow <= 0 || Save.areas[0][_ixNow - 1].suuWin != 0)
		{
			_txtWin.text = string.Empty + Save.areas[0][_ixNow].suuWin;
			_txtCp.text = string.Empty + Save.GetDbgPrize(0, _ixNow);
			_txtWin.gameObject.SetActive(true);
			_txtCp.gameObject.SetActive(true);
			_btn.StartBtn("バトル開始", 0f, 0f);
		}
		else
		{
			_txtWin.gameObject.SetActive(false);
			_txtCp.gameObject.SetActive(false);
			_btn.StopBtn();
		}
	}

	[SerializeField]
	private Capital _capital;

	[SerializeField]
	private Text _txtWin;

	[SerializeField]
	private Text _txtCp;

	[SerializeField]
	private BtlTableViewController _table;

	[SerializeField]
	private Btn _btn;

	/// <summary>
	/// Holds -1 until OnChangeCell sets it from the selected row's noStg.
	/// </summary>
	private int _ixNow = -1;
}
