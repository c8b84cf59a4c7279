using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カキサンの設定メニュー
/// </summary>
public class CampOption : MonoBehaviour
{
    /// <summary>
    /// BGMスライダー
    /// </summary>
    [SerializeField]
    Slider _slideBgm;

    /// <summary>
    /// SEスライダー
    /// </summary>
    [SerializeField]
    Slider _slideSe;

    /// <summary>
    /// 戦闘速度スライダー
    /// </summary>
    [SerializeField]
    Slider _slideSpd;

    /// <summary>
    /// 技アニメトグル
    /// </summary>
    [SerializeField]
    Toggle _tglAnm;

    /// <summary>
    /// やめるボタン
    /// </summary>
    [SerializeField]
    Btn _btnEnd;

    /// <summary>
    /// サポートボタン
    /// </summary>
    [SerializeField]
    Btn _btnSupport;

    /// <summary>
    /// ランキングボタン
    /// </summary>
    [SerializeField]
    Btn _btnRanking;

    /// <summary>
    /// ランキング new
    /// </summary>
    [SerializeField]
    AnmNew _newRanking;

    /// <summary>
    /// BGMスライダー変更
    /// </summary>
    /// <param name="val"></param>
    public void OnSlideBgm(float val)
    {
        // Applied to the sound system first so the change is heard while dragging, then stored so
        // the value survives a restart.
        AppSound.instance.SetBgmVolume(val);
        Save.VolBgm=val;
    }

    /// <summary>
    /// SEスライダー変更
    /// </summary>
    /// <param name="val"></param>
    public void OnSlideSe(float val)
    {
        // Only stored here; the new effect volume takes hold wherever the sound code reads
        // Save.VolSe.
        Save.VolSe=val;
    }

    /// <summary>
    /// 戦闘速度スライダー変更
    /// </summary>
    /// <param name="val"></param>
    public void OnSlideSpd(float val)
    {
        Save.SpdBtl=val;
    }

    /// <summary>
    /// TGL技アニメON/OFF切替
    /// </summary>
    /// <param name="val"></param>
    public void OnTglAnm(bool val)
    {
        Save.AriAnmWaza=val;
    }

    /// <summary>
    /// やめるボタン表示チェック
    /// </summary>
    void InitBtnEnd()
    {
        //Android 以外なら非表示
        if(Application.platform!=RuntimePlatform.Android)
        {
            // Both the quit and support buttons are shown only on Android; every other platform
            // hides them.
            _btnEnd.gameObject.SetActive(false);
            _btnSupport.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// やめるボタン
    /// </summary>
    public void OnClickBtnEnd()
    {
        Camp.Instance.ConfEnd();
    }

    /// <summary>
    /// サポートボタン
    /// </summary>
    public void OnClickBtnSupport()
    {
        Util.goSupport();
    }

    /// <summary>
    /// ランキングボタン
    /// </summary>
    public void OnClickBtnRanking()
    {
        // The leaderboard opens only after RestoreAll reports success; on failure an error alert
        // is shown and the "new" badge is left as it is.
        Camp.Instance.RestoreAll((success)=>
        {
            if(success)
            {
                Camp.Instance._newCP=false;//確認済
                InitNewRanking();
                Social.ShowLeaderboardUI();
            }
            else
            {
                ViewError(Data.g("nter"),Data.g("nterex"));//turn on に確認
            }
        });
    }

    /// <summary>
    /// new ランキング
    /// </summary>
    void InitNewRanking()
    {
        // The badge stays lit while flag 17 is set or a score still needs sending, even after the
        // ranking has been viewed.
        _newRanking.gameObject.SetActive(Save.flgs[17] || Save.NeedSendSurv());
    }

    /// <summary>
    /// ネットデータ保存ボタン
    /// </summary>
    public void OnClickBtnNetSave()
    {
        //ド素人仕様
        PopupNetSave.Show(new PopupBtnOptions{
             okButtonTitle=Data.g("modoru"),
             okButtonDelegate=()=>{
                AppSound.playSe(AppSound.SE_ON);
             }
        });
    }

    /// <summary>
    /// ぜんぶ消すボタン
    /// </summary>
    public void OnClickBtnAllDelete()
    {
        AlertViewController.Show(Data.g("nwgm"),Data.g("nwgmex"),
            new AlertViewOptions{
                cancelButtonTitle=Data.g("iie"),
                cancelButtonDelegate=()=>{},
                okButtonTitle=Data.g("yes"),
                okButtonDelegate=()=>{
                    // Order matters: the data is cleared, written out, and both scene snapshots
                    // are wiped before the reload, so nothing of the old game is restored.
                    Save.ClearDt();
                    Save.SaveDt();// save.save()取り消し中なので追加
                    Save.ClearSceneCamp();
                    Save.ClearSceneBattle();
                    // A full level load rebuilds the Camp scene from the cleared data.
                    Application.LoadLevel("Camp");//メインシーンでタイトルに戻るので、Application.LoadLevel にしておく
                }
            });
    }

    void Start()
    {
        //201505 Fixed 申請16 やめるボタンは表示しない
        InitBtnEnd();
        InitNewRanking();

        // Slider values are set before the listeners are added, so loading the stored values does
        // not write them back or replay them.
        _slideBgm.value=Save.VolBgm;
        _slideSe.value=Save.VolSe;
        _slideBgm.onValueChanged.AddListener(OnSlideBgm);
        _slideSe.onValueChanged.AddListener(OnSlideSe);

        _slideSpd.value=Save.SpdBtl;
        _slideSpd.onValueChanged.AddListener(OnSlideSpd);

        _tglAnm.isOn=Save.AriAnmWaza;
        _tglAnm.onValueChanged.AddListener(OnTglAnm);
    }

    void Update()
    {

    }

    void ViewError(string title,string msg)
    {
        // A null cancel title gives a single OK button.
        AlertViewController.Show(title,msg,
            new AlertViewOptions{
               cancelButtonTitle=null,//バツだと違和感あるから
               okButtonTitle="OK"
            });
    }
}
