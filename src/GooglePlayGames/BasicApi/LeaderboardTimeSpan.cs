/*
 * Leaderboard period enum: Daily 1, Weekly 2, AllTime 3; zero is unnamed.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly,
		AllTime
	}
}
