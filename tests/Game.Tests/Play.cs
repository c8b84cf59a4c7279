using System;
using System.IO;
using UnityEngine;

// Plays the game as the start does (its scene builders, frame loop and taps) in a fresh save folder,
// and keeps what the screen printed.
static class Play
{
	static StringWriter screen;

	// A new process: the save folder (a new empty one by default), Save's statics start over (Save.Init skips
	// once it has run), the ad service has no listeners, then the scene the start loads first.
	public static string Start(string scene = "Camp", string dataDir = null)
	{
		Engine.Reset();
		Data.Load();
		Save.ClearDt();
		Save.MaxCapital = 0;
		GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
		dataDir = dataDir ?? Directory.CreateTempSubdirectory("game").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA", dataDir);
		Host.Register();
		screen = new StringWriter();
		Console.SetOut(screen);
		Host.Start(scene);
		return dataDir;
	}

	// Plays the tap lines and returns what the screen printed meanwhile.
	public static string Taps(params string[] lines)
	{
		screen.GetStringBuilder().Clear();
		foreach (string line in lines) {
			Host.Tap(line);
		}
		return screen.ToString();
	}

	public static string Screen => screen.ToString();
}
