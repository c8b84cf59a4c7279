/*
 * A board cell that shows a rotating selection marker and up to twelve guide lines, and forwards
 * mouse events to Main while it is in selection mode. Awake finds and hides the marker and lines.
 * Init stores Main and the grid position. StartSel and StopSel switch the mode that gates the
 * mouse handlers. Rest(time) sinks a cell whose active flag is cleared and then deactivates its
 * GameObject, which IsRest reports and which makes later StartSel calls do nothing.
 */
using UnityEngine;

// マス
public class Mas : MonoBehaviour
{
	//－－ プロパティ  ＝＝

    // アクティブ
    private bool _active;
    /// <summary>
    /// Init sets this to true; once it is false, Rest, Rest(time) and IsToRest treat the cell as
    /// leaving play.
    /// </summary>
    public bool Active
    {
        get { return _active; }
        set { _active = value; }
    }

    // 座標
	private float x;
	public float X
	{
		get{ return x; }
		set{ x = value; }
	}
	private float y;
	public float Y
	{
		get{ return y; }
		set{ y = value; }
	}

    // マス選択オブジェクト
	private GameObject _targetObj;
	private Target _target;
	
	// 選択直線
	private GameObject _linesBase;
	private GameObject[] _lines;
	private Renderer[] _lineRenderers;
	public static int[] LINE_GYOU_0 = { 9 };
	public static int[] LINE_GYOU_1 = { 8,9 };
	public static int[] LINE_GYOU_2 = { 8 };
	public static int[] LINE_RETSU_0 = { 10 };
	public static int[] LINE_RETSU_1 = { 11,10 };
	public static int[] LINE_RETSU_2 = { 11 };
	public static int[] LINE_CROSS = { 8,9,10,11 };
	
	// ターゲット開始
	public void StartTarget()
	{
		_targetObj.SetActive(true);
		StartRotate();
	}
	public void StopTarget()
	{
		_targetObj.SetActive(false);
		StopRotate();
	}
	// 回転開始
	public void StartRotate()
	{
		_target.StartRotate();
	}
	public void StopRotate()
	{
		_target.StopRotate();
	}
	// ターゲットライン開始
	public void StartLines( int[] aris )
	{
		// Only the listed lines are switched on and tinted green, and lines already on stay on, so
		// call StopLines first to change to another set.
		for( int i=0; i<aris.Length; i++ ){
			_lines[aris[i]].SetActive(true);
			_lineRenderers[aris[i]].material.color = Color.green;
		}
		_linesBase.SetActive(true);
	}
	// ターゲットライン停止
	public void StopLines()
	{
		for( int i=0; i<_lines.Length; i++ ){
			_lines[i].SetActive(false);
		}
		_linesBase.SetActive(false);
	}
	// ターゲットラインの色の明暗
	public void BrightLines( bool val )
	{
		for( int i=0; i<_lines.Length; i++ ){
			if( _lines[i].activeSelf ){
				// Lines that are off are skipped; lit ones turn white for true and back to green
				// for false.
				_lineRenderers[i].material.color = val ? Color.white : Color.green;
			}
		}
	}

    // 位置
    private int _posX = 0;
    private int _posY = 0;
    public int PosX
    {
		get{ return _posX; }
    }
    public int PosY
    {
		get{ return _posY; }
    }

    // メイン本体
    private Main _main;


	public void Init( Main main, int i, int j )
	{
		_main = main;
		_posX = i;
		_posY = j;
        Active = true;
	}
	
	public void Rest()
	{
	    if( !Active ){
	        gameObject.SetActive(false);
	    }
	}

	// 休止アニメ開始
	public void Rest( float time )
	{
	    if( Active ){ return; }
	    // Moves to z 3 over the given time; iTween then calls CompleteAnimRest by name, which
	    // hides the cell through Rest().
	    iTween.MoveTo( gameObject, iTween.Hash(
            "time", time,
            "z", 3f,
            "easeType", "easeInQuart",
            "oncomplete", "CompleteAnimRest"
        ));
	}
	// 休止アニメ完了
	private void CompleteAnimRest()
	{
	    Rest();
	}
	// 非表示か
	public bool IsRest()
	{
	    return !gameObject.activeSelf;
	}
    public void RestReady()
    {
	}

    // 休止すべきか
	public bool IsToRest()
	{
	    // True for a cell marked inactive that is still shown, so it has not yet been hidden.
	    return !Active && gameObject.activeSelf;
	}

	// アニメで透明に
	public void AnimToRest( float tm = 0.5f )
	{
	    // The pingPong loop keeps the alpha sweeping from 0 to 1 and back with no end until the
	    // tween is stopped.
	    iTween.ValueTo( gameObject, iTween.Hash(
			"time", tm,
			"from", 0,
			"to", 1,
			"loopType", "pingPong",
			"onupdate", "UpdateAnimToRest"
	    ));
	}
	private void UpdateAnimToRest( float val )
	{
	    // モンスターのマテリアル直接変更すると色が変になるので注意
	    string nmCol = "_Color";
	    Color colNow = GetComponent<Renderer>().material.GetColor(nmCol);
	    colNow.a = val;
	    GetComponent<Renderer>().material.SetColor(nmCol,colNow);
	}

	// マス選択開始
	public void StartSel()
	{
	    if( IsRest() ){ return; }
	    _mode = MODE.sel;
		StartTarget();
	}
	// マス選択終了
	public void StopSel()
	{
	    _mode = MODE.none;
		StopTarget();
	}

	void Awake()
	{
		// パーツの取得
		_targetObj = transform.Find("Target").gameObject;
		_target = _targetObj.GetComponent<Target>();
		_target.Init(this);
		StopTarget();

		_linesBase = transform.Find("TargetLines").gameObject;
		// Children TargetLine0 to TargetLine11 must exist under TargetLines, or Find returns null
		// and this setup throws.
		_lines = new GameObject[12];
		_lineRenderers = new Renderer[12];
		for( int i=0; i<_lines.Length; i++ ){
			_lines[i] = _linesBase.transform.Find("TargetLine"+i).gameObject;
			_lineRenderers[i] = _lines[i].GetComponent<Renderer>();
		}
		StopLines();
	}

    // マスモード
    private enum MODE
    {
        none,			// 何もしない
        sel,			// マス選択
        pause,			// 停止
        end				// 终了
    };
    private MODE _mode;

	// Use this for initialization
	void Start()
	{
		// 値の初期化
		_mode = MODE.none;
	}

	// Update is called once per frame
	void Update()
	{
	}

	// マス選択イベント
	public void MouseEnter()
	{
		// Mouse events reach Main only while the cell is selecting and Main is not blocking
		// selection.
		if( _mode == MODE.sel && !_main.BlockSelMas ){
			_main.SelMasEnter( this );
		}
	}
	public void MouseExit()
	{
		if( _mode == MODE.sel && !_main.BlockSelMas ){
			_main.SelMasExit( this );
		}
	}
	public void MouseDown()
	{
		if( _mode == MODE.sel && !_main.BlockSelMas ){
			_main.SelMasDown( this );
		}
	}
	public void MouseUp()
	{
		if( _mode == MODE.sel && !_main.BlockSelMas ){
			_main.SelMasUp( this );
		}
	}
	
}
