/*
 * Gender enum with Unknown first, so a default-initialised value reads Unknown.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}
