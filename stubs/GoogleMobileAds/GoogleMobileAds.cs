// Stand-in for the mobile ads service (GoogleMobileAds.Api): ads load at once (unless a test cuts the network) and Show plays a blank ad to its end.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class Reward : EventArgs
	{
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}

	public class RewardBasedVideoAd
	{
		// tests: the viewer closes the ad before its end, so no reward
		public static bool CloseEarly = false;
		// tests: no network, so a load fails
		public static bool NoNetwork = false;

		public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();

		// tests: a new process gets a new ad object, without the listeners of the last one
		public static void Reset() { Instance = new RewardBasedVideoAd(); CloseEarly = false; NoNetwork = false; }

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;

		bool _loaded;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			if(NoNetwork) {
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs());
				return;
			}
			_loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return _loaded; }

		public void Show()
		{
			if(!_loaded) return;
			_loaded = false;
			if(!CloseEarly) OnAdRewarded?.Invoke(this, new Reward());
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	// Requested by the game but never shown: it loads at once; nothing is behind the rest.
	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
		public event EventHandler<EventArgs> OnAdClosed { add { } remove { } }

		public InterstitialAd(string adUnitId) { }

		public void LoadAd(AdRequest request) { OnAdLoaded?.Invoke(this, EventArgs.Empty); }

		public void Destroy() { }

		// Only AdMobManager.DisplayInterstitial calls these, and nothing calls it.
		public bool IsLoaded() { return false; }
		public void Show() { }
	}
}
