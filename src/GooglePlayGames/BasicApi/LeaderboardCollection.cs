/*
 * Leaderboard collection choice, Public or Social, numbered from 1, not zero.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardCollection
	{
		Public = 1,
		Social
	}
}
