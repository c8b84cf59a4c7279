/*
 * Static helpers shared across the game, covering debug logging gated by DBG, a language code for
 * links, support, store and mailto links, zero padding and percent or time formatting, shuffling,
 * random passwords, sprite loading, transform setters and immediate-mode GUI drawing. Most helpers
 * are independent of each other. The GUI setters all change one lazily created GUIStyle, so a font
 * size or color set once applies to every later GUILabel and GUIButton until it is changed again.
 * The link helpers read constants and localized text from Data.
 */
using UnityEngine;
using System;

public class Util {
        public static string VER = "1.1.7";
        /// <summary>
        /// Log writes to the Unity console only while this is true.
        /// </summary>
        public static bool DBG = false;

	private const string MOJI_PSWD = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789.-";
    
	public static void Log( string msg )
        {
                if( DBG ) Debug.Log( msg );
        }

	/// <summary>
	/// Only a Japanese system language gives "jp"; every other language, Chinese included, gives
	/// "en".
	/// </summary>
	public static string getLang()
        {
                Log( "Util#getLang " + Application.systemLanguage + " jp="+SystemLanguage.Japanese );
                // UnityEngine.SystemLanguage.Japanese はＯＫ
                if( Application.systemLanguage == SystemLanguage.Japanese ){
                        return "jp";
                }else
                if( Application.systemLanguage == SystemLanguage.Chinese ||
                    Application.systemLanguage == SystemLanguage.ChineseSimplified ||
                    Application.systemLanguage == SystemLanguage.ChineseTraditional )
                        return "en";
                else
                        return "en";
        }

	public static void goSupport()
        {
		Application.OpenURL( Data.URL_SUPPORT + "index_" + getLang() + ".html" );
	}
    
	public static void goMarket()
        {
		Application.OpenURL( Data.URL_MARKET );
	}
    
	public static void goMail()
        {
		string subject = Data.g( "mlsbj", Data.g("appnm") );
		// Escaping keeps spaces, ampersands and non-ASCII characters in the localized subject from
		// breaking the mailto query.
		subject = System.Uri.EscapeDataString(subject);
		Application.OpenURL("mailto:"+Data.MAIL_SUPPORT+"?subject="+subject);
	}
    
	public static void goMail( string subject, string body )
        {
		subject = System.Uri.EscapeDataString(subject);
		body = System.Uri.EscapeDataString(body);
		Application.OpenURL("mailto:"+Data.MAIL_SUPPORT+"?subject="+subject+"&body="+body);
	}
    
	public static void goMailID()
        {
		string subject = Data.g( "mlidsbj", Data.g("appnm") );
		string body = Data.g("mlidex");
		subject = System.Uri.EscapeDataString(subject);
		body = System.Uri.EscapeDataString(body);
		// The CRLF is already percent-encoded, so it is appended after escaping so that its
		// percent signs are not escaped again.
		body = body + "%0d%0a" + Save.GetStrPswd();
		Application.OpenURL("mailto:"+"?subject="+subject+"&body="+body);
	}

	/// <summary>
	/// Pads with zeros and keeps the last keta characters: val 7 with keta 2 gives "0000000007" and
	/// then "07", while val 123 with keta 2 gives "23", dropping the leading digit.
	/// </summary>
	public static string mae0( int val, int keta )
        {
		//続けて０を付ける
		string temp = "000000000" + val;//パディングします
		return temp.Substring( temp.Length - keta );
	}

	public static string JoinInts( int[] ints )
        {
		// An empty array gives an empty string, and {1, 2, 3} gives "1,2,3".
		string res = string.Empty;
		for( int i=0, ni=ints.Length; i<ni; i++ ){
			if( i>0 ) res += ",";
			res += ints[i];
		}
		return res;
	}

	public static void shuffle( object[] a, int num=0)
        {
		// Each of the first num positions is swapped with a random index below num, so only that
		// prefix is reordered; num 0 means the whole array.
		if( num==0 ){
			num = a.Length;
		}

		for(int i=0;i<num;i++)
                {
			int j = UnityEngine.Random.Range(0,num);
			object temp = a[j];
			a[j] = a[i];
			a[i] = temp;
		}
	}

	public static void shuffle( int[] a, int num=0)
        {
		if( num==0 ){
			num = a.Length;
		}

		for(int i=0;i<num;i++)
                {
			int j = UnityEngine.Random.Range(0,num);
			int temp = a[j];
			a[j] = a[i];
			a[i] = temp;
		}
	}

	/// <summary>
	/// Returns KETA_PSWD characters, so zero or a negative length gives an empty string.
	/// </summary>
	public static string MakePswd( int KETA_PSWD )
	{
		string strPswd = string.Empty;
		int nMojisu = MOJI_PSWD.Length;
		using( System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider() ){
			byte[] buf = new byte[4];
			for(int i=0;i<KETA_PSWD;i++){
				rng.GetBytes( buf );
				// Four random bytes form an unsigned int that is reduced modulo the 64 characters
				// of MOJI_PSWD; since 2^32 is a multiple of 64, every character is equally likely.
				int idx = (int)( BitConverter.ToUInt32( buf, 0 ) % (uint)nMojisu );
				strPswd += MOJI_PSWD.Substring( idx
				                               ,1
				                               );
			}
		}
		return strPswd;
	}

	public static long GetNowTime()
	{
		// File time counts 100-nanosecond ticks in UTC, whatever the local time zone.
		return System.DateTime.Now.ToFileTimeUtc();
	}

	public static string GetPer( int suu, int suuAll )
        {
		float per = (float)suu/(float)suuAll;
		// Whole percentages are used for 0 and for the full amount, and two decimals otherwise.
		// For example, 1 of 3 formats as about 33.33 %, with the symbol and spacing set by the
		// current culture.
		if( suu==0 || suu==suuAll ){
			return per.ToString( "P0" );
		}
		return per.ToString( "P2" );
	}

	public static int Byte2Int( byte val )
        {
                // Reads the byte as two's-complement signed: 127 stays 127, 200 becomes -56 and
                // 255 becomes -1.
                return ( val < 128 ) ? val : val-256;
	}

        public static float CosEx( float Deg )
        {
                // The factor is pi/180, turning degrees into radians, so CosEx(90) is about 0.
                return Mathf.Cos( (float)0.01745329252*Deg );
        }
        public static float SinEx( float Deg )
        {
                return Mathf.Sin( (float)0.01745329252*Deg );
        }

	// キー入力の-1~1のベクトルを、正規化して取得する
	public static Vector2 GetInputVector()
	{
		float x = Input.GetAxisRaw( "Horizontal" );
		float y = Input.GetAxisRaw( "Vertical" );
		Vector2 inputVec = new Vector2( x, y );
		// Normalizing keeps diagonal input at length 1 instead of about 1.41, and no input stays
		// the zero vector.
		return inputVec.normalized;
	}


	public static Token CreateToken( float x, float y, string SpriteFile, string SpriteName, string objName = "Token" )
	{
		GameObject obj = new GameObject( objName );
		obj.AddComponent<SpriteRenderer>();
		obj.AddComponent<Rigidbody2D>();
		obj.AddComponent<Token>();
		Token token = obj.GetComponent<Token>();

		token.SetSprite( GetSprite( SpriteFile, SpriteName ) );
		token.X = x;
		token.Y = y;

		// 重力の影響を受けないの設定
		token.GravityScale = 0;
		return token;
	}

	public static Sprite GetSprite( string fileName, string spriteName )
	{
		// An empty sprite name loads the file as a single sprite. Otherwise every sprite sliced
		// from the file is loaded, and the first one with exactly that name is returned, or null
		// if none matches.
		if( spriteName == string.Empty ){
			return Resources.Load<Sprite>( fileName ); // 拡張子は指定しない
		}
		
		Sprite[] sprites = Resources.LoadAll<Sprite>( fileName );
		return Array.Find( sprites, sprite => sprite.name.Equals(spriteName) );
	}

	// x, y を 設定
	public static void SetX( GameObject obj, float value ){ Vector3 pos = obj.transform.position; pos.x = value; obj.transform.position = pos; }
	public static void SetY( GameObject obj, float value ){ Vector3 pos = obj.transform.position; pos.y = value; obj.transform.position = pos; }
	public static void SetPos( GameObject obj, float x, float y ){ Vector3 pos = obj.transform.position; pos.x = x; pos.y = y;  obj.transform.position = pos; }

	public static void SetScaleX( GameObject obj, float value ){ Vector3 scale = obj.transform.localScale; scale.x = value;  obj.transform.localScale = scale; }
	public static void SetScaleY( GameObject obj, float value ){ Vector3 scale = obj.transform.localScale; scale.y = value;  obj.transform.localScale = scale; }
	public static void SetScale( GameObject obj, float x, float y ){ Vector3 scale = obj.transform.localScale; scale.x = x; scale.y = y;  obj.transform.localScale = scale; }


	public static void SetW( RectTransform rect, float w ){ Vector2 size = rect.sizeDelta; size.x = w;  rect.sizeDelta = size; }
	public static void SetH( RectTransform rect, float h ){ Vector2 size = rect.sizeDelta; size.y = h;  rect.sizeDelta = size; }
	public static void SetSize( RectTransform rect, float w, float h ){ Vector2 size = rect.sizeDelta; size.x = w; size.y = h;  rect.sizeDelta = size; }
	public static void SetW( GameObject obj, float w ){ SetW(obj.GetComponent<RectTransform>(),w); }
	public static void SetH( GameObject obj, float h ){ SetH(obj.GetComponent<RectTransform>(),h); }
	public static void SetSize( GameObject obj, float w, float h ){ SetSize(obj.GetComponent<RectTransform>(),w,h); }


	private static Rect _guiRect = new Rect();
	private static GUIStyle _guiStyle = null;
	// GUI.Label のスタイルを取得。一回だけリソースを生成実し、２回目以降はそれを使いまわす。
	private static Rect GetGUIRect() { return _guiRect; }
	/// <summary>
	/// Created on first use and then shared, so SetFontSize, SetFontColor and SetFontAlignment
	/// persist for all later labels and buttons.
	/// </summary>
	private static GUIStyle GetGUIStyle() { return _guiStyle ?? ( _guiStyle = new GUIStyle()); }
	public static void SetFontSize( int size ){ GetGUIStyle().fontSize = size; }
	public static void SetFontColor( Color color ){ GetGUIStyle().normal.textColor = color; }
	public static void SetFontAlignment( TextAnchor align ){ GetGUIStyle().alignment = align; }
	public static void GUILabel( float x, float y, float w, float h, string text )
	{
		// Rect is a struct, so this fills a copy and the shared _guiRect itself is never changed.
		// GUI.Label must run inside OnGUI.
		Rect rect = GetGUIRect();
		rect.x = x;
		rect.y = y;
		rect.width = w;
		rect.height = h;
		GUI.Label( rect, text, GetGUIStyle() );
	}
	public static bool GUIButton( float x, float y, float w, float h, string text )
	{
		Rect rect = GetGUIRect();
		rect.x = x;
		rect.y = y;
		rect.width = w;
		rect.height = h;
		return GUI.Button( rect, text, GetGUIStyle() );
	}

	public static bool isMobile()
        {
		return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
	}

	public static int GetAndroidAPILevel()
        {
		AndroidJavaClass jc = new AndroidJavaClass("android.os.Build$VERSION");
		// Reads android.os.Build.VERSION.SDK_INT through JNI, which is meaningful only when
		// running on Android.
		int sdkint = jc.GetStatic<int>("SDK_INT");
		return sdkint;
	}

        public static int GetNowSec()
        {
                DateTime now = DateTime.Now;
                // File-time ticks are 100 ns each, so dividing by 10, 1000 and 1000 gives whole
                // seconds since the file-time epoch.
                long lSec = now.ToFileTimeUtc() / 10 / 1000 / 1000;
                return (int)lSec;
        }

        public static string GetStrRestTime( int tm )
        {
                // Splits seconds into hours, minutes and seconds: 3725 gives 1, 2 and 5, formatted
                // as "01:02:05". Hours of 100 or more keep only their last two digits.
                int hour = tm / 3600;
                int min = ( tm - hour*3600 ) / 60;
                int sec = ( tm - hour*3600 - min*60 );
		string strRest =
                        Util.mae0( hour, 2 ) + ":"
                        + Util.mae0( min, 2 ) + ":"
                        + Util.mae0( sec, 2 );
        return strRest;
        }

}
