// Stand-in for the leaderboard service behind UnityEngine.Social: keeps the best score per leaderboard in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		// best score reported per leaderboard id, in the order first reported
		public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if(!Scores.TryGetValue(board, out best) || score > best) Scores[board] = score;
			callback?.Invoke(true);
		}

		public static void ShowLeaderboardUI()
		{
			foreach(KeyValuePair<string, long> kv in Scores) {
				Console.WriteLine("leaderboard " + kv.Key + ": " + kv.Value);
			}
		}
	}
}
