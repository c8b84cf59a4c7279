/*
 * Drives the options tab and the automatic save as taps, with each result read back after a
 * relaunch. Net save and net load go through a save server whose folder Play.Start picks only for
 * a new player. Starting on a second empty phone folder therefore still talks to the same server,
 * which lets a backup made on one "phone" be restored on another. Ranking, quit and delete-all
 * check what the screen prints and what Save holds afterwards.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The options tab's jobs and the automatic save, played as taps.
public class OptionJobs
{
	/// <summary>
	/// Opens the options tab and the net-save popup, saves, then confirms the first alert; the
	/// callers assert on what follows.
	/// </summary>
	static readonly string[] NetSave = { "Camp._tabs 4", "CampOption.OnClickBtnNetSave", "PopupNetSave.OnClickBtnSave", "AlertViewController.OnPressOKButton" };

	[Fact]
	public void OptionsSetVolumesSpeedAnimationAndSoundAndKeepThem()
	{
		string dir = Play.Start();
		// Three slider values, the technique-animation toggle switched off, and the sound button.
		// All of these are checked after the relaunch.
		Play.Taps("Camp._tabs 4", "CampOption._slideBgm 0.2", "CampOption._slideSe 0.3", "CampOption._slideSpd 0.9", "CampOption._tglAnm", "Camp._btnSound");
		Play.Start("Camp", dir);
		Assert.Equal(new object[] { 0.2f, 0.3f, 0.9f, false, false }, new object[] { Save.VolBgm, Save.VolSe, Save.SpdBtl, Save.AriAnmWaza, Save.FlgSound });
	}

	[Fact]
	public void NetSaveUploadsTheBackupAndShowsAndMailsItsId()
	{
		string dir = Play.Seed(new int[0], () => Save.SuuStock = 5);
		// The id is read before saving because the popup and the following message must show this
		// same id.
		string id = Save.GetStrPswd();
		string screen = Play.Taps(NetSave);
		Assert.Contains("PopupNetSave(Clone)/txtID: ID:" + id, screen);
		Assert.Contains("AlertView(Clone)/titleLabel: Saved", screen);
		// The last OK produces a mail text ending with a percent-encoded line break followed by
		// the id.
		Assert.EndsWith("%0d%0a" + id, Play.Taps("AlertViewController.OnPressOKButton").Trim());

		Play.Start("Camp", dir);
		// After the relaunch, Save.vals[0] must hold the seeded value 5.
		Assert.Equal(5, Save.vals[0]);
	}

	[Fact]
	public void NetLoadRestoresTheBackupInALaterRunAndRefusesAWrongIdAndAReplyThatIsNoSave()
	{
		Play.Start();
		Play.Taps(Play.Summon);
		Play.Taps(NetSave);
		string id = Save.GetStrPswd();

		// A second empty folder acts as another phone. The server variable is left as the first
		// Start set it, so the backup is still reachable.
		string dir2 = Directory.CreateTempSubdirectory("game").FullName;
		Play.Start("Camp", dir2);
		Assert.Null(Save.pals[0]);
		Play.Taps("Camp._tabs 4", "CampOption.OnClickBtnNetSave");
		// unknown at the server (another start time), then not an id at all
		string screen = Play.Taps("PopupNetSave._inputID " + id.Substring(0, 10) + (id[10] == 'A' ? 'B' : 'A') + id.Substring(11), "PopupNetSave.OnClickBtnLoad", "AlertViewController.OnPressOKButton");
		Assert.Contains("AlertView(Clone)/messageLabel: No data for this ID", screen);
		screen = Play.Taps("AlertViewController.OnPressOKButton", "PopupNetSave._inputID abc", "PopupNetSave.OnClickBtnLoad", "AlertViewController.OnPressOKButton");
		Assert.Contains("AlertView(Clone)/messageLabel: This ID is not valid.", screen);
		Assert.Null(Save.pals[0]);

		screen = Play.Taps("AlertViewController.OnPressOKButton", "PopupNetSave._inputID " + id, "PopupNetSave.OnClickBtnLoad", "AlertViewController.OnPressOKButton");
		Assert.Contains("AlertView(Clone)/titleLabel: Loaded", screen);
		screen = Play.Taps("AlertViewController.OnPressOKButton");
		Assert.Contains("CampUnit/capital/txt: 50", screen);
		Assert.Contains("cellBase(Clone)/txtTop: Kobold", screen);

		Play.Start("Camp", dir2);
		// After a relaunch in the second folder, the loaded unit, capital and id are all on disk
		// there.
		Assert.Equal(new object[] { Battle.KOBOLD, 50, id }, new object[] { Save.pals[0].kind, Save.Capital, Save.GetStrPswd() });

		// A reply with an error text after the separator leaves the phone's progress as it was.
		WWWKit.SaveServer.Store("netsave.txt", new Dictionary<string, string> { { Save.PswdFromStr(id), "DB error" } });
		Play.Taps("Camp._tabs 4", "CampOption.OnClickBtnNetSave", "PopupNetSave._inputID " + id, "PopupNetSave.OnClickBtnLoad", "AlertViewController.OnPressOKButton");
		Assert.Equal(50, Save.Capital);
	}

	[Fact]
	public void RankingSendsThePendingScoresAndShowsTheLeaderboard()
	{
		// Capital 900, a survival record of 12 in area 0, and flgs[2] set together give the
		// ranking button scores to send.
		string dir = Play.Seed(new int[0], () => {
			Save.Capital = 900;
			Save.survs[0] = 12;
			Save.flgs[2] = true;
		});
		string screen = Play.Taps("Camp._tabs 4", "CampOption.OnClickBtnRanking");
		Assert.Contains("leaderboard CAPITAL_LEADERBOARD_ID: 900", screen);
		Assert.Contains("leaderboard LEADERBOARD_ID_0: 12", screen);

		// a later launch: nothing left to send, the board still holds the scores
		Play.Start("Camp", dir);
		// On the next launch, neither flgs[17] nor NeedSendSurv reports anything still waiting to
		// be sent.
		Assert.False(Save.flgs[17] || Save.NeedSendSurv());
		Assert.Contains("leaderboard CAPITAL_LEADERBOARD_ID: 900", Play.Taps("Camp._tabs 4", "CampOption.OnClickBtnRanking"));
	}

	[Fact]
	public void DeleteAllDataStartsANewGame()
	{
		string dir = Play.Start();
		Play.Taps(Play.Summon);
		// Confirming delete-all returns Camp at once to a new player's screen with 150 CP and no
		// Kobold.
		string screen = Play.Taps("Camp._tabs 4", "CampOption.OnClickBtnAllDelete", "AlertViewController.OnPressOKButton");
		Assert.Contains("CampUnit/capital/txt: 150", screen);
		Assert.DoesNotContain("Kobold", screen);

		Play.Start("Camp", dir);
		Assert.Null(Save.pals[0]);
		Assert.Equal(150, Save.Capital);
	}

	[Fact]
	public void QuitAsksFirstAndSupportOpensThePage()
	{
		Play.Start();
		Play.Taps("Camp._tabs 4");
		Assert.True(Scenes.Get<Btn>(Engine.Active(typeof(CampOption))[0], "_btnEnd").gameObject.activeInHierarchy);
		// The support button prints its OpenURL line. Cancelling the quit question keeps the game
		// running.
		string screen = Play.Taps("CampOption.OnClickBtnSupport", "CampOption.OnClickBtnEnd", "AlertViewController.OnPressCancelButton");
		Assert.Contains("OpenURL: http://support.example/unity/monfro/afa/index_en.html", screen);
		Assert.Contains("AlertView(Clone)/messageLabel: Quit the game?", screen);
		Assert.False(Engine.Quitting);
		// The Escape key opens the same quit question, and OK on it quits.
		Play.Taps("key Escape", "AlertViewController.OnPressOKButton");
		Assert.True(Engine.Quitting);
	}

	[Fact]
	public void ProgressIsSavedAutomatically()
	{
		string dir = Play.Start();
		// No explicit SaveDt is called, so the summoned Kobold surviving the relaunch shows that
		// the summon saved itself.
		Play.Taps(Play.Summon);
		Play.Start("Camp", dir);
		Assert.Contains("CampUnit/table/Content/cellBase(Clone)/txtTop: Kobold", Play.Screen);
	}
}
