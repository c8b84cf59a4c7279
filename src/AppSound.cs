/*
 * Loads the game's music and sound effects and plays them under the saved sound settings. Awake
 * registers this instance, finds the sound manager on the SoundMgr object, and loads four music
 * sources into a "BGM" group and the effect sources into an "SE" group. The effect sources sit in
 * static fields, and callers pass them to playSe, which applies the on/off flag, the volume and an
 * optional delay. Only one music track plays at a time: StartBgm stops the current track, swaps in
 * the new one and starts it.
 */
using UnityEngine;


public class AppSound : MonoBehaviour {
	static public AppSound instance = null;

	//----------------------------
	
    [System.NonSerialized]
	public zalviZoSoundManager fm = null;

	[System.NonSerialized]
    public AudioSource BGM_READY_BTL;
	
	[System.NonSerialized]
    public AudioSource BGM_MAIN;
	
	[System.NonSerialized]
    public AudioSource BGM_MAIN2;

	[System.NonSerialized]
    public AudioSource BGM_READY;

	[System.NonSerialized]
    public static AudioSource ME_START;

	[System.NonSerialized]
    public static AudioSource ME_WIN;

	[System.NonSerialized]
    public static AudioSource SE_BEHAVE;
	[System.NonSerialized]
    public static AudioSource SE_ATTACK;
	[System.NonSerialized]
    public static AudioSource SE_FIRE;
	public static AudioSource SE_ERASE;
	[System.NonSerialized]
	public static AudioSource SE_ON;
	[System.NonSerialized]
	public static AudioSource SE_OFF;
	[System.NonSerialized]
    public static AudioSource SE_SHOUKAN;
	[System.NonSerialized]
	public static AudioSource SE_KENKYUU;
	[System.NonSerialized]
	public static AudioSource SE_LVUP;
	[System.NonSerialized]
	public static AudioSource SE_HAKKEN;
	[System.NonSerialized]
	public static AudioSource SE_SICK_START;
	[System.NonSerialized]
	public static AudioSource SE_SICK;
	[System.NonSerialized]
	public static AudioSource SE_KAIJO;
	[System.NonSerialized]
	public static AudioSource SE_;

	/// <summary>
	/// The delay first goes through Save.GetWeightBtlFloat, and a result of 0 or less plays at
	/// once. Nothing plays before Awake has set instance, or while sound is off.
	/// </summary>
	static public void playSe(AudioSource se, float delay = 0) {
		delay = Save.GetWeightBtlFloat(delay);
		if(Save.FlgSound && se!=null && instance!=null) {
			se.volume = Save.VolSe;
			if(delay>0)se.PlayDelayed(delay);
			else se.Play();
		}
	}
	
//----------------------------

    private AudioSource _nowBgm;

	//--------------------------------	
	public void StartBgm(AudioSource bgm) {
		// A request for the track that is already current does nothing, so it does not restart
		// from the beginning.
		if(bgm == _nowBgm) {
			return;
		}

		this.PauseBgm();
		
		_nowBgm = bgm;
		
		this.RestartBgm();
	}

	public void RestartBgm() {
		// With sound off, StartBgm still records the track, so calling this once sound is back on
		// resumes it; PauseBgm uses Stop, so playback begins again from the start.
		if( !Save.FlgSound || _nowBgm == null ) {
			return;
		}
		
		_nowBgm.loop = true;
		this.SetBgmVolume(Save.VolBgm);
		_nowBgm.Play();
	}
	
	public void PauseBgm() {
		if( _nowBgm == null ) {
			return;
		}
		
		_nowBgm.Stop();
	}
	
	public void StopBgm() {
		this.PauseBgm();
		_nowBgm = null;
	}

	/// <summary>
	/// Expects a current track; RestartBgm checks for null before calling this.
	/// </summary>
	public void SetBgmVolume(float val) {
		_nowBgm.volume = val;
	}
	
//----------------------------
	void Awake()
    {
		Util.Log ("AppSound#Awake");
		instance = this;
		// If fm is already set, loading is skipped so the groups and sources are not created a
		// second time.
		if(fm != null) {
			Util.Log ("AppSound#Awake fm="+fm);
			return;
		}

		fm = GameObject.Find("SoundMgr").GetComponent<zalviZoSoundManager>();
		
		fm.CreateGroup( "BGM" );
		fm.SoundFolder = "Sounds/";
		BGM_MAIN          = fm.LoadResourcesSound( "BGM", "B16_073" );
		BGM_READY         = fm.LoadResourcesSound( "BGM", "B16_014" );
		BGM_MAIN2         = fm.LoadResourcesSound( "BGM", "B16_122" );
		BGM_READY_BTL     = fm.LoadResourcesSound( "BGM", "B16_058" );

		// SE
		fm.CreateGroup( "SE" );
		fm.SoundFolder = "Sounds/";
		ME_WIN        = fm.LoadResourcesSound( "SE", "OMT004_14S017" );
		SE_BEHAVE         = fm.LoadResourcesSound( "SE", "SE_H061" );
		SE_ATTACK         = fm.LoadResourcesSound( "SE", "A5_02048" );
		SE_FIRE         = fm.LoadResourcesSound( "SE", "SE_H015_re" );
		SE_ERASE         = fm.LoadResourcesSound( "SE", "SE_H003" );
		SE_ON         = fm.LoadResourcesSound( "SE", "SE_H009" );
		SE_OFF         = fm.LoadResourcesSound( "SE", "SE_H010" );
		SE_SHOUKAN         = fm.LoadResourcesSound( "SE", "SE_H032" );
		SE_KENKYUU         = fm.LoadResourcesSound( "SE", "A5_06197" );
		SE_LVUP        = fm.LoadResourcesSound( "SE", "OMT004_14S019" );
		SE_HAKKEN        = fm.LoadResourcesSound( "SE", "OMT004_14S014" );
		SE_SICK_START        = fm.LoadResourcesSound( "SE", "A5_03064_magic6_re" );
		SE_SICK        = fm.LoadResourcesSound( "SE", "A5_03084_elect1_re" );
		SE_KAIJO        = fm.LoadResourcesSound( "SE", "A5_02035" );
	}


	void Update () {
	}
}
