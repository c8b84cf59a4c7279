/*
 * Quality levels: Unknown is -1, then SD 0 up to FullHD 3.
 */
using GooglePlayGames.OurUtils;
namespace GooglePlayGames.BasicApi
{
	public enum VideoQualityLevel
	{
		Unknown = -1,
		SD,
		HD,
		XHD,
		FullHD
	}
}
