/*
 * Ad loader contract: LoadAd takes a request, and two events cover a failed load and a loaded
 * custom native template.
 */
using System;
using GoogleMobileAds.Api;
namespace GoogleMobileAds.Common
{
	public interface IAdLoaderClient
	{
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

		void LoadAd(AdRequest request);
	}
}
