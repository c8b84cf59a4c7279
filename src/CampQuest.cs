/*
 * Lists quests in a filterable table, shows the selected quest's clear count and prize, and starts
 * or replays the chosen quest in the Battle scene. Start runs Init, which loads the table and
 * builds the filter menu; each filter change reloads the table, and the table reports selections
 * back through OnChangeCell, which stores _ixNow. OnClickBtn and PlayOrReplay read that index to
 * find the quest. Before the scene change, the static _qno records the quest so the table can
 * start on it when this menu is shown again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// カキゴーラを捕まえて、稼ぐ
/// </summary>
public class CampQuest : MonoBehaviour ,IChangeCell
{
    /// <summary>
    /// クエストテーブル
    /// </summary>
    [SerializeField]
    QuestTableViewController _table;

    /// <summary>
    /// クエスト情報領域
    /// </summary>
    [SerializeField]
    Inf1[] _infStgs;

    /// <summary>
    /// _infStgsを格納するGameObject
    /// </summary>
    [SerializeField]
    GameObject _infStgsBase;

    /// <summary>
    /// 絞込みメニュー
    /// </summary>
    [SerializeField]
    MenuTgl _tglMenu;

    /// <summary>
    /// 出戦ボタン
    /// </summary>
    [SerializeField]
    Btn _btn;

    /// <summary>
    /// 今選んでいるカキゴーラの位置
    /// </summary>
    int _ixNow;

    /// <summary>
    /// Adds five filter toggles with the first one on. Their order is the index that InitTable
    /// passes to LoadData through _tglMenu._ixNow, and any toggle change reloads the table.
    /// </summary>
    void InitTglMenu()
    {
        _tglMenu.AddTglBase(Data.g("all"),true,true);
        _tglMenu.AddTglBase("New!",false,true);
        _tglMenu.AddTglBase(Data.g("miclr"),false,true);
        _tglMenu.AddTglBase(Data.g("sumi"),false,true);
        _tglMenu.AddTglBase(Data.g("rply"),false,true);

        _tglMenu.SetChangeTglDelegate(()=>
        {
            InitTable();
        });
    }

    /// <summary>
    /// 出戦ボタン
    /// </summary>
    public void OnClickBtn()
    {
        // _ixNow is the cell last reported by OnChangeCell. It is mapped through the table data to
        // a quest number for Save.quests.
        var qd=_table.GetData(_ixNow);
        var q=Save.quests[qd.qno];
        // When isJknLv is true, the player must confirm before starting; choosing cancel does
        // nothing.
        if(Save.QuestInf(q).isJknLv())
        {
            AlertViewController.Show(Data.g("cnf"),Data.g("qstex"),
                new AlertViewOptions{
                    cancelButtonTitle=Data.g("iie"),
                    cancelButtonDelegate=()=>{},
                    okButtonTitle=Data.g("yes"),
                    okButtonDelegate=()=>{
                        PlayOrReplay();
                    }
                }
            );
        }
        else
        {
            PlayOrReplay();
        }
    }

    /// <summary>
    /// スタートかリプレイ
    /// </summary>
    void PlayOrReplay(){
        var qd=_table.GetData(_ixNow);
        // A won quest is first reset by ReplayQuest and then started by PlayQuest; any other
        // status goes straight to PlayQuest.
        if(Save.quests[qd.qno].sts==Save.QSTS.win)
        {
            Save.ReplayQuest(qd.qno);
        }
        Save.PlayQuest(qd.qno);
        Save.SaveDt();
        // Progress and the camp scene state are saved before Battle is loaded.
        Main._noStg=-3;
        _qno=qd.qno;
        Save.SaveSceneCamp();
        SceneManager.LoadScene("Battle");
    }

    /// <summary>
    /// Static, so it outlives the switch to Battle; -1 is the value before any quest has been
    /// played.
    /// </summary>
    public static int _qno=-1;//クエストメニューへ戻ってきた時の初期値

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        InitTable();//これ以外設定なしでいいように

        InitTglMenu();
    }

    void InitTable()
    {
        // Passes the active filter index and _qno; the returned cell0 is only logged.
        int cell0=_table.LoadData(_tglMenu._ixNow,_qno);

        _table.SetChangeCellListener(this);
        //初期セル設定はLoadData()の中でやっている
        Util.Log("CampQuest#InitTable _qno="+_qno+" cell0="+cell0);
    }

    void Start()
    {
        Init();
    }

    void Update()
    {

    }

    public void OnChangeCell(int ixCell)
    {
        _ixNow=ixCell;
        // A negative cell hides the info area and the button, but _ixNow still stores the negative
        // value.
        if(ixCell<0){
            _infStgsBase.SetActive(false);
            _btn.gameObject.SetActive(false);
            return;
        }
        var qd=_table.GetData(ixCell);
        var q=Save.quests[qd.qno];
        // Slot 0 shows the clear count and slot 1 the prize from the quest's cp and clear count;
        // slot 2 stays hidden.
        _infStgs[0].View(Data.g("btlwin"),string.Empty+q.suuClr);
        _infStgs[1].View(Data.g("btlbns"),string.Empty+Save.GetPrize(Save.QuestInf(q).cp,q.suuClr));
        _infStgs[2].gameObject.SetActive(false);
        _infStgsBase.SetActive(true);

        // Only the start status gets the start label; every other status, won included, is
        // labelled replay.
        if(q.sts==Save.QSTS.start){
            _btn.StartBtn(Data.g("stt"),0,0);
        }else{
            _btn.StartBtn(Data.g("rply"),0,0);
        }
        _btn.gameObject.SetActive(true);
    }
}
