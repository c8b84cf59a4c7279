using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System;
	
public class AdMobManager : MonoBehaviour {
	private static string _msgDbg = string.Empty;
	
	#region google
    private const string ID_REWARD_ANDROID = "ca-app-pub-0000000000000000/0000000000";
	private const string ID_REWARD_ANDROID_TEST = "ca-app-pub-3940256099942544/5224354917";
	private const string ID_REWARD_IOS = "";

    private const string ID_INTERS_ANDROID = "ca-app-pub-0000000000000000/0000000001";
    private const string ID_INTERS_ANDROID_TEST = "ca-app-pub-3940256099942544/1033173712";
    private const string ID_INTERS_IOS = "";
	

	private const string ID_TEST_DEVICE0 = "TEST_DEVICE_ID_0";
	private const string ID_TEST_DEVICE1 = "TEST_DEVICE_ID_1";
	private const string ID_TEST_DEVICE2 = "TEST_DEVICE_ID_2";
	private const string ID_TEST_DEVICE3 = "TEST_DEVICE_ID_3";
	private const string ID_TEST_DEVICE4 = "TEST_DEVICE_ID_4";
	private const string ID_TEST_DEVICE5 = "TEST_DEVICE_ID_5";

	private const string ID_TEST_DEVICE6 = "TEST_DEVICE_ID_6";
	private const string ID_TEST_DEVICE7 = "TEST_DEVICE_ID_7";
	private const string ID_TEST_DEVICE8 = "TEST_DEVICE_ID_8";
	#endregion

	public enum RESULT_REWARD {
		start,
		close,
		ok,
		cancel,
		notready,
		error,
	}

	/// <summary>
	/// Delegate
	/// </summary>
	public delegate void CallBack( bool res );
	public delegate void CallBackReward( RESULT_REWARD res );
	
	private static AdMobManager _instance = null;
	private AdRequest _request;
	private CallBackReward _callbackReward = null;
	private RewardBasedVideoAd	_reward;// リワード広告
	private bool _flgRewarded = false;
	[SerializeField]
	Text _txtDbg = null;
	//--------------------------------
	
	//--------------------------------
	// Callback
	private CallBack _callback;

	private InterstitialAd _interstitial;
	
	//--------------------------------
	// MonoBehaviourメソッド
	//--------------------------------
	void Start() {
		_instance = this;
		this.RequestInterstitial();
		// Reward
		this.RequestReward();
	}

	private void Update() {
	}

	AdRequest getAdRequest() {
		if( _request == null ) {
			if(Util.DBG) {
	        	_request = new AdRequest.Builder()
					.AddTestDevice(ID_TEST_DEVICE0)
					.AddTestDevice(ID_TEST_DEVICE1)
					.AddTestDevice(ID_TEST_DEVICE2)
					.AddTestDevice(ID_TEST_DEVICE3)
					.AddTestDevice(ID_TEST_DEVICE4)
					.AddTestDevice(ID_TEST_DEVICE5)
					.AddTestDevice(ID_TEST_DEVICE6)
					.AddTestDevice(ID_TEST_DEVICE7)
					.AddTestDevice(ID_TEST_DEVICE8)
					.Build();

			} else {	//まじもん
		        _request = new AdRequest.Builder()
			        .TagForChildDirectedTreatment(true)//子ども向け
					.Build();
			}
		}
		return _request;
	}

	private RewardBasedVideoAd GetReward() {
		try{
			if(_reward == null) {
				_reward = RewardBasedVideoAd.Instance;
				_reward.OnAdClosed += (object sender, EventArgs e)=>{
					if(_txtDbg!=null)_txtDbg.text+="A";
					RequestReward();
					if( _callbackReward != null ) {
						if(_txtDbg!=null)_txtDbg.text+="B";
						_callbackReward(_flgRewarded ? RESULT_REWARD.ok : RESULT_REWARD.cancel);
					}
				};
				_reward.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs e)=>{
					if(_txtDbg!=null)_txtDbg.text+="C";
				};
				_reward.OnAdLoaded += (object sender, EventArgs e)=>{
					if(_txtDbg!=null)_txtDbg.text+="D";
				};
				_reward.OnAdRewarded += (object sender, Reward e)=>{
					if(_txtDbg!=null)_txtDbg.text+="E";
					_flgRewarded = true;
				};
			}
		}catch(Exception ex) {
			Save.SetErrAny(Data.g("errhs")+" GetReward\n"+ex.Message);
		}
		return _reward;
	}
	
	/// <summary>
	/// リワードのリクエスト
	/// </summary>
	public void RequestReward() {
		try {
			#if UNITY_IOS
			string adUnitId = ID_REWARD_IOS;
			#elif UNITY_ANDROID
			string adUnitId = Util.DBG ? ID_REWARD_ANDROID_TEST : ID_REWARD_ANDROID;
			#else
			string adUnitId = ID_REWARD_ANDROID;
			#endif
			
			GetReward().LoadAd(getAdRequest(), adUnitId);
		}catch(Exception ex) {
			Save.SetErrAny(Data.g("errhs")+" RequestReward\n"+ex.Message);
		}
	}
	
	public static bool DisplayReward(CallBackReward cb = null) {
		return _instance.displayReward(cb);
	}
	
	private bool displayReward(CallBackReward cb = null) {
		try {
			_flgRewarded = false;
			_callbackReward = cb;
			if(_reward != null && GetReward().IsLoaded()) {
				GetReward().Show();
				return true;
			}
			else {
				// Not loaded (a load failed, say with no network): asked for again, for the next try
				this.RequestReward();
				if(_callbackReward != null) {
					_callbackReward(RESULT_REWARD.notready
					);
				}
				return false;
			}
		}catch(Exception ex) {
			Save.SetErrAny(Data.g("errhs")+" displayReward\n"+ex.Message);
			return false;
		}
	}

	//--------------------------------
	private InterstitialAd GetInterstitial(string adUnitId) {

		if( _interstitial == null ) {
			_interstitial = new InterstitialAd( adUnitId );
			_interstitial.OnAdClosed += ( object sender, EventArgs e ) => {
				
				if(_interstitial!=null) _interstitial.Destroy();
				_interstitial = null;
				
				this.RequestInterstitial();
				
				if( _callback != null ) {
					_callback(true);
				}
			};
			_interstitial.OnAdFailedToLoad += ( object sender, AdFailedToLoadEventArgs e ) => {
				Util.Log ("AdMobManager#RequestInterstitial OnAdFailedToLoad "+e.ToString());
				if(_interstitial!=null) _interstitial.Destroy();
				_interstitial = null;
				
				_msgDbg = "AdMobManager#RequestInterstitial OnAdFailedToLoad "+e.ToString();
			};
			_interstitial.OnAdLoaded += ( object sender, EventArgs e ) => {
				Util.Log ("AdMobManager#RequestInterstitial OnAdLoaded "+e.ToString());
				_msgDbg = "AdMobManager#RequestInterstitial OnAdLoaded "+e.ToString();
			};

		}
		
		return _interstitial;
	}

	public void RequestInterstitial() {
		#if UNITY_IOS
		string adUnitId = ID_INTERS_IOS;
		#elif UNITY_ANDROID
		string adUnitId = Util.DBG ? ID_INTERS_ANDROID_TEST : ID_INTERS_ANDROID;
		#else
		string adUnitId = ID_INTERS_ANDROID;
		#endif

		Util.Log ("AdMobManager#RequestInterstitial "+adUnitId);

		if( adUnitId == null ) {
			return;
		}

		GetInterstitial( adUnitId ).LoadAd( this.getAdRequest() );
	}

	public static bool DisplayInterstitial(CallBack cb = null) {
		return _instance.displayInterstitial(cb);
	}
	
	private bool displayInterstitial(CallBack cb = null) {

		_callback = cb;

		if( _interstitial != null && _interstitial.IsLoaded() ) {
			_interstitial.Show();
			return true;
		} else {
			// Requestして抜ける？
			if( _interstitial == null ) {
				this.RequestInterstitial();
			}

			if( _callback != null ) {
				_callback(false);
			}
		}
		
		return false;
	}
}
