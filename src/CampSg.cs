/*
 * Shows the collection book: a header with obtained/total counts and percentage, and a table
 * filtered by an obtained-only toggle and a category menu. Each filter change reloads the table
 * through InitTable, and a selected cell shows its description, or placeholder text when the entry
 * is not obtained or not ready.
 */
using UnityEngine;
using UnityEngine.UI;


public class CampSg : MonoBehaviour ,IChangeCell{

    /// <summary>
    /// タイトル領域
    /// </summary>
    [SerializeField]
    Inf1 _infHead;

    /// <summary>
    /// 図鑑テーブル
    /// </summary>
    [SerializeField]
    SgTableViewController _table;

    /// <summary>
    /// 説明領域
    /// </summary>
    [SerializeField]
    Text _txtEx;

    /// <summary>
    /// 入手済表示切替
    /// </summary>
    [SerializeField]
    Toggle _tglSumi;

    /// <summary>
    /// 絞り込みメニュー
    /// </summary>
    [SerializeField]
    MenuTgl _tglMenu;

    /// <summary>
    /// 入手済表示
    /// </summary>
    public void OnChgTglSumi()
    {
        InitTable();
    }

    void InitTglMenu()
    {
        _tglMenu.AddTglBase(Data.g("all"),true,true);
        // Category labels are cumulative ranges; for example, SG_SUU_CATS of {10,15} gives "1～10"
        // and "11～25".
        int cats_n=Data.SG_SUU_CATS.Length;
        int sum=0;
        for(int i=0;i<cats_n;i++)
        {
            int cat=Data.SG_SUU_CATS[i];
            _tglMenu.AddTglBase((sum+1)+"～"+(sum+cat),false,true);
            sum+=cat;
        }

        _tglMenu.SetChangeTglDelegate(()=>
        {
            InitTable();
        });
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Init()
    {
        InitTable();
        InitTglMenu();
        //タイトル領域(テーブルデータ読み込みに入れると「全て」になった時のみの表示になるので、独立して実行)
        var suu=Data.SuuSg();
        var suuSumi=Save.SuuSumiSg();
        _infHead.View(suuSumi+" / "+suu,Util.GetPer(suuSumi,suu));
    }

    void InitTable()
    {
        //全て空欄の時は、テーブル非表示
        if(Save.SuuSumiSg()<=0)
        {
            // With no obtained entries, the table is hidden before LoadData runs.
            _table.gameObject.SetActive(false);
            return;
        }
        _txtEx.text=string.Empty;
        var sumi=_tglSumi.isOn;
        // Toggle 0 is "all", so cat becomes -1 for all, and toggle 1 maps to category 0.
        var cat=_tglMenu._ixNow-1;//-1は「全て」
        if(!_table.LoadData(sumi,cat))
        {
            // LoadData returning false also hides the table.
            _table.gameObject.SetActive(false);
            return;
        }
        _table.SetChangeCellListener(this);
        _table.gameObject.SetActive(true);
    }

    void Start()
    {
        Init();
    }

    void Update()
    {

    }

    /// <summary>
    /// IChangeCellインタフェースの実装 セルが変わった時に呼び出される
    /// </summary>
    /// <param name="ixCell">変わった時の新しいセル位置 -1の場合は、何もないセルを指す 状態インデックスなどの用途に使える</param>
    public void OnChangeCell(int ixCell)
    {
        var sg=_table.GetData(ixCell);
        // A negative ix marks an entry with nothing to show yet.
        if(sg.ix<0)
        {
            _txtEx.text="Not ready now";
            return;
        }
        // Descriptions appear only for obtained entries; others show the placeholder text.
        if(Save.SumiSg(sg.ix))
        {
            _txtEx.text=Data.SgEx(sg.ix);
        }
        else
        {
            _txtEx.text=Data.g("sgmada");
        }
    }
}
