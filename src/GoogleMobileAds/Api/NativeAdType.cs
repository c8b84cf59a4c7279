/*
 * Native ad type enum with a single member, CustomTemplate, valued zero.
 */
namespace GoogleMobileAds.Api
{
	public enum NativeAdType
	{
		CustomTemplate
	}
}
