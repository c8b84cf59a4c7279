// Stand-in for the Play services Java-wrapper types the fragments in src/Com name: declarations only, nothing calls them.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status {}
	public class GoogleApiClient {}
	public class PendingResult<R> where R : Result {}
}
namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats {}
	public interface Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult {}
}
