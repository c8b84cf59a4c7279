using System;
using System.IO;
using UnityEngine;

// Plays the game as the start does (its scene builders, frame loop and taps) in a fresh save folder,
// and keeps what the screen (and the log) printed.
static class Play
{
	static StringWriter screen;

	// A new process: the save folder (a new empty one by default), Save's statics start over (Save.Init skips
	// once it has run), the ad service has no listeners, then the scene the start loads first.
	public static string Start(string scene = "Camp", string dataDir = null)
	{
		Engine.Reset();
		NewPlayer();
		GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
		if (dataDir == null) {
			// a new player: a new phone, and a new save server with it
			dataDir = Directory.CreateTempSubdirectory("game").FullName;
			Environment.SetEnvironmentVariable("SAVE_SERVER_DATA", Directory.CreateTempSubdirectory("server").FullName);
		}
		Environment.SetEnvironmentVariable("GAME_DATA", dataDir);
		Host.Register();
		screen = new StringWriter();
		Console.SetOut(screen);
		Console.SetError(screen);
		Host.Start(scene);
		return dataDir;
	}

	// Tables loaded and a new player's save, as Camp's start-up leaves them in a new process.
	public static void NewPlayer()
	{
		Data.Load();
		Save.ClearDt();
		Save.MaxCapital = 0;
	}

	// A new game whose deck 1 holds the units (kind, lv pairs), with more seeding, saved and restarted in Camp.
	public static string Seed(int[] kindLv, Action more = null)
	{
		string dir = Start();
		for (int i = 0; i < kindLv.Length / 2; i++) {
			Save.pals[i] = new Chara();
			Save.pals[i].Init(kindLv[i * 2], kindLv[i * 2 + 1]);
			Save.decks[0][i] = i;
		}
		more?.Invoke();
		Save.SaveDt();
		Start("Camp", dir);
		return dir;
	}

	// The first n stages of the area won once.
	public static void Won(int area, int n)
	{
		for (int i = 0; i < n; i++) {
			Save.areas[area][i].suuWin = 1;
		}
	}

	// A summon from the units tab a new player's Camp opens on: the first monster offered.
	public static readonly string[] Summon = { "CampUnit.OnClickBtn", "PopupZknTableView.OnClickBtn", "AlertViewController.OnPressOKButton" };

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
