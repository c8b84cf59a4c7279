// Stand-in for the leaderboard service behind UnityEngine.Social: keeps the best score per leaderboard in leaderboards.txt in the save server's folder.
using System;
using System.Collections.Generic;
using WWWKit;

namespace UnityEngine
{
	public static class Social
	{
		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Dictionary<string, string> scores = SaveServer.Load("leaderboards.txt");
			string best;
			if(!scores.TryGetValue(board, out best) || score > long.Parse(best)) {
				scores[board] = score.ToString();
				SaveServer.Store("leaderboards.txt", scores);
			}
			callback?.Invoke(true);
		}

		public static void ShowLeaderboardUI()
		{
			Dictionary<string, string> scores = SaveServer.Load("leaderboards.txt");
			if(scores.Count == 0) Console.WriteLine("leaderboard: no scores yet");
			foreach(KeyValuePair<string, string> kv in scores) {
				Console.WriteLine("leaderboard " + kv.Key + ": " + kv.Value);
			}
		}
	}
}
