/*
 * A battle sprite that loads its image by a character kind's image name and faces left or right by
 * the sign of its X scale. It plays iTween animations whose delay and time first pass through
 * Save.GetWeightBtlFloat. Each animation restores what it changed, or vanishes the object, in a
 * completion callback that iTween calls by method name. While any sickness color is set, the
 * sprite fades from white toward one color, then moves on to the next set color.
 */
using UnityEngine;

// モンスター
public class Monster : Token
{
	// モンスター画像を読み込み
	public static Sprite GetSprMons( string fnm )
	{
		// Resources.Load returns null when no sprite exists at this path.
		Sprite spr = Resources.Load<Sprite>("Sprites/monster/mon_"+fnm);
		return spr;
	}
	
	// 初期化
	public void Init( int kind, bool isEne, Vector3 pos )
	{
		// キャラ情報
		Data.ChrInf cInf = Data.getChrInf(kind);

		// モンスターの画像を設定
		Sprite spr = GetSprMons( cInf.img );
		SetSprite( spr );
		
		// 反転
		if( !isEne ){
			ScaleX = - ScaleX;
		}

		// 座標の設定
		X = pos.x;
		Y = pos.y;
		SetOrder( pos.z );
	}
	
	// Zオーダー
	public void SetOrder( float z )
	{
	    this.gameObject.transform.position = new Vector3( X, Y, z );
	}
	
	// ダメージアニメ
	public void AnimDmg( float delay, float time )
	{
	    delay = Save.GetWeightBtlFloat(delay);
	    time  = Save.GetWeightBtlFloat(time);
	    // The starting X goes to the completion callback, so the shake ends back in place.
	    float orgPosX = X;
	    iTween.ShakePosition( this.gameObject, iTween.Hash(
	        "delay", delay,
            "time", time,
            "x", 0.5f,
            "oncomplete", "CompleteAnimDmg",
            "oncompleteparams", orgPosX
        ));
	}
	private void CompleteAnimDmg( float x )
	{
	    X = x;
	}
	
	// 攻撃アニメ
	public void AnimAct( float delay, float time )
	{
	    delay = Save.GetWeightBtlFloat(delay);
	    time  = Save.GetWeightBtlFloat(time);
	    float orgScaleX = ScaleX;
	    iTween.ShakeScale( this.gameObject, iTween.Hash(
            "delay", delay,
            "time", time,
            "x", 0.5f, "y", 0.5f,
            "oncomplete", "CompleteAnimAct",
            "oncompleteparams", orgScaleX
        ));
	}
	private void CompleteAnimAct( float x )
	{
	    ScaleX = x;
	    // Restores the saved X scale, keeping any mirror sign, and resets the Y scale to 1.
	    ScaleY = 1;
	}
	
	// 消滅アニメ
	public void AnimDie( float delay, float time )
	{
	    delay = Save.GetWeightBtlFloat(delay);
	    time  = Save.GetWeightBtlFloat(time);
	    iTween.ScaleTo( this.gameObject, iTween.Hash(
            "delay", delay,
            "time", time,
            "x", 0f, "y", 9f,
            "oncomplete", "CompleteAnimDie"
        ));
	}
	private void CompleteAnimDie()
	{
		Vanish();
	}

	// 休止アニメ
	public void AnimRest( float delay, float time )
	{
	    delay = Save.GetWeightBtlFloat(delay);
	    time  = Save.GetWeightBtlFloat(time);
	    // Fades to transparent, then uses the same completion callback as AnimDie, so the object
	    // vanishes afterwards.
	    iTween.FadeTo( this.gameObject, iTween.Hash(
            "delay", delay,
            "time", time,
            "alpha", 0f,
            "oncomplete", "CompleteAnimDie"
        ));
	}

	// 移動アニメ
	public void AnimMove( Vector3 pos, float delay, float time )
	{
	    delay = Save.GetWeightBtlFloat(delay);
	    time  = Save.GetWeightBtlFloat(time);
	    // Only X and Y move; Z is passed to the callback and applied by SetOrder when the move
	    // ends.
	    iTween.MoveTo( this.gameObject, iTween.Hash(
            "delay", delay,
            "time", time,
            "x", pos.x, "y", pos.y,
            "oncomplete", "CompleteAnimMove",
            "oncompleteparams", pos.z
        ));
	}
	private void CompleteAnimMove( float z )
	{
		SetOrder(z);
	}

	// 色プロパティ
    private Color colNow;
    private Color colSv;
	
	// 状態異常ごとの色
    private Color[] colSicks = new Color[ Data.SICK_SUU ];
	
	// 状態異常ごとの色
	public void SetColSick( int ix, Color col)
	{
	    colSicks[ix] = col;
	    StopAnimSick();
	    StartAnimSick();
	}
	// 状態異常ごとの色
	public void DelColSick( int ix )
	{
	    colSicks[ix] = Color.clear;
	    StopAnimSick();
	    // The cycle restarts only if some sickness still has a color.
	    for( int i=0; i<colSicks.Length; i++ ){
	        if( colSicks[i].a > 0 ){
	            StartAnimSick();
	            break;
	        }
	    }
	}

	// 状態異常アニメ

    private int ixSick;						// 状態異常の種類
	
	// 状態異常アニメ開始
	private void StartAnimSick()
	{
	    ixSick = -1;
	    NextAnimSick();
	}
	private void NextAnimSick()
	{
	    bool bFound = false;
	    // Searches circularly from the slot after ixSick. With ixSick -1 it stops after the last
	    // slot; otherwise it stops back at ixSick, so a lone set slot is found again. With three
	    // slots, ixSick 1 and only slot 0 set, i tries 2, then wraps to 0 and picks it.
	    for( int i=ixSick+1; ; i++ ){
	        if( i >= colSicks.Length ){ i = 0; }
	        if( colSicks[i].a != 0 ){
	            ixSick = i;
	            colNow = colSicks[ixSick];
	            bFound = true;
	            break;
	        }
	        if( i == ixSick || ( ixSick < 0 && i == colSicks.Length - 1 ) ){
	            break;
	        }
	    }
	    if( !bFound ){
	        print( "Monster#AnimSick NOT FOUND! ixSick=" + ixSick );
	        return;
	    }
	    colSv = new Color( 1, 1, 1 );
	    SetColor( 1, 1, 1 );
	    AnimSick();
	}
	
	private void AnimSick( float tm = 0.5f )
	{
	    tm  = Save.GetWeightBtlFloat(tm);
	    iTween.ValueTo( this.gameObject, iTween.Hash(
            "time", tm,
	        "from", 0,
	        "to", 1,
	        "loopType", "none",
	        "onupdate", "UpdateAnimSick",
            "oncomplete", "CompleteAnimSick"
        ));
	}
	private void UpdateAnimSick( float val )
	{
	    Color col = colNow;
	    if( col.a == 0 ){ return; }
	    // Each channel moves from 1 toward the sickness color as val rises; for red 0.2 at val 0.5
	    // this gives 1 - 0.8 × 0.5 = 0.6.
	    SetColor( colSv.r - (1f-col.r)*val, colSv.g - (1f-col.g)*val, colSv.b - (1f-col.b)*val );
	}
	private void CompleteAnimSick()
	{
	    // Chains to the next set color, so the animation cycles through every set sickness until
	    // stopped.
	    NextAnimSick();
	}
	
	// 状態異常アニメ終了
	private void StopAnimSick()
	{
	    // Stops this object's value tweens and clears colNow, which makes UpdateAnimSick return
	    // early, then resets the color to white.
	    iTween.Stop( this.gameObject, "value" );
	    colNow = Color.clear;
	    SetColor( 1, 1, 1 );
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
