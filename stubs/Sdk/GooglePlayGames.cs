// Stand-in for the Play Games plugin types the fragments in src/GooglePlayGames name: declarations only, nothing calls them.
namespace GooglePlayGames
{
	public interface TokenClient {}
}
namespace GooglePlayGames.BasicApi
{
	public enum ResponseStatus {}
	public enum CommonStatusCodes {}
	public class PlayerStats {}
	public struct PlayGamesClientConfiguration {}
}
namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent {}
}
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation {}
}
namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration {}
}
namespace GooglePlayGames.OurUtils
{
	internal static class _ns {}
}
