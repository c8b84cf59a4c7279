using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The battle jobs, each played with the taps a player would type.
public class BattleJobs
{
	[Fact]
	public void PickingAStageAndLevelStartsThatBattleAndEndLeavesIt()
	{
		Play.Seed(new[] { Battle.KOBOLD, 1 }, () => Save.areas[0][0].suuWin = 4);
		string s = Play.Taps("Camp._tabs 0", "BtlTableViewController.ToCell 0", "MenuTgl[1]._tglBases 1", "CampBtl.OnClickBtn");
		// The level menu (shown after 4 wins) lists LV 4 to 1: its second entry is LV 3.
		Assert.Contains("Main/infArea/txtVal: Stage 1 / 7  LV 3", s);
		Assert.Contains("Main/baseMini(Clone)/TxtLv: LV 3", s);
		s = Play.Taps("Main.OnClickBtn1", "AlertViewController.OnPressOKButton");
		Assert.Contains("Camp/txtHead: Unit management", s);
	}

	[Fact]
	public void PlacementSwapsBenchesAndSwitchesDecksThenKeepsThePlacement()
	{
		string dir = Play.Seed(new[] { Battle.KOBOLD, 1, 0, 1, 2, 1 }, () => {
			Save.IncDeck();
			Save.pals[3] = new Chara();
			Save.pals[3].Init(6, 1);
			Save.decks[1][0] = 3;
		});
		Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn");
		// Slot 0 (3,0) to the empty (4,1), decks switched; the unit of slot 1 (3,1) picked up and dropped in the trash
		// (the press ends the pick-up), then another ally picked up.
		Play.Taps(Battle.TapCell(3, 0));
		Play.Taps(Battle.TapCell(4, 1));
		Play.Taps("MenuTgl._tglBases 1", "MenuTgl._tglBases 0");
		Play.Taps(Battle.TapCell(3, 1));
		Play.Taps("Main.SelGomiDown");
		Assert.DoesNotContain("Exception", Play.Taps(Battle.TapCell(3, 2)));
		string s = Play.Taps("Main.OnClickRestart");
		Assert.Contains("Main/infTurn/txtHead: Turn 1", s);
		// Started while picking up a unit: no dragged copy is left over (2 allies, 1 enemy).
		Assert.Equal(3, Engine.Active(typeof(Monster)).Count);
		// Leaving by escape saves; the kobold stays on (4,1) = slot 4, the benched goblin is still in the deck.
		Play.Taps("Main.OnMenuQuit", "AlertViewController.OnPressOKButton");
		Play.Start("Camp", dir);
		Assert.Equal(new[] { 1, 255, 2, 255, 0, 255, 255, 255, 255 }, Save.decks[0]);
		Assert.Equal(new[] { 3, 255, 255, 255, 255, 255, 255, 255, 255 }, Save.decks[1]);
	}

	[Fact]
	public void ManualTurnsMoveAttackPassLetTheAiActAndEscape()
	{
		Play.Seed(new[] { Battle.KOBOLD, 1 });
		Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn", "Main.OnClickRestart");
		string s = Play.Taps(Battle.TapCell(3, 1));
		Assert.Contains("Kobold</color> moved.", s);
		Chara goblin = Battle.Chrs(1)[0];
		Play.Taps("Wazas._tgls 0");
		s = Play.Taps(Battle.TapCell(goblin.masX, goblin.masY));
		Assert.Contains("Kobold</color> used Tackle!", s);
		Assert.Equal(24 - 11, goblin.hp);
		s = Play.Taps("Main.OnMenuPass");
		Assert.Contains("Kobold</color> waited.", s);
		Play.Taps("Main.OnMenuAuto");
		Assert.Equal(24 - 22, goblin.hp);
		s = Play.Taps("Main.OnMenuQuit", "AlertViewController.OnPressOKButton");
		Assert.Contains("Enemy team</color> wins!", s);
		Assert.Contains("Main/btnCenter0/Text: Retry", s);
	}

	[Fact]
	public void AutoTakesOverAManualTurnAndStaysOnForTheNextBattle()
	{
		string dir = Play.Seed(new[] { Battle.KOBOLD, 1 });
		string s = Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn", "Main.OnClickRestart");
		Assert.Contains("Main/wazas/tgls0/Label: Tackle", s);
		s = Play.Taps("Main._tglAuto");
		Assert.Contains("Your team</color> wins!", s);
		Play.Start("Camp", dir);
		s = Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn", "Main.OnClickRestart");
		Assert.Contains("Your team</color> wins!", s);
	}

	[Fact]
	public void WinningAStagePaysLevelsUpAndOffersOnceMoreNextAndEnd()
	{
		string dir = Play.Seed(new[] { Battle.KOBOLD, 1 }, () => Save.areas[0][0].suuWin = 1);
		string s = Play.Taps("Camp._tabs 0", "BtlTableViewController.ToCell 0", "CampBtl.OnClickBtn", "Main._tglAuto", "Main.OnClickRestart");
		// The second win: half the prize, LV 2 enemies worth 200 EXP + 27 for the goblin's HP.
		Assert.Contains("AlertView(Clone)/messageLabel: Got 50 CP!", s);
		Assert.Contains("Kobold</color> gained 227 EXP.", s);
		Assert.Contains("Kobold</color> grew to LV 2!", s);
		s = Play.Taps("AlertViewController.OnPressOKButton");
		Assert.Contains("Main/btnCenter2/Text: Once more", s);
		Assert.Contains("Main/btnCenter0/Text: Next", s);
		Assert.Contains("Main/btnCenter1/Text: End", s);
		s = Play.Taps("Main.OnClickBtn2");
		Assert.Contains("Main/infArea/txtVal: Stage 1 / 7", s);
		Play.Start("Camp", dir);
		Assert.Equal(200, Save.Capital);
		Assert.Equal(2, Save.areas[0][0].suuWin);
		Assert.Equal((2, 127), (Save.pals[0].lv, Save.pals[0].ex));
	}

	[Fact]
	public void LosingCountsALossAndOffersRetryAndEnd()
	{
		string dir = Play.Seed(new[] { Battle.GOBLIN, 1 }, () => Play.Won(0, 6));
		string s = Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn", "Main._tglAuto", "Main.OnClickRestart");
		Assert.Contains("Enemy team</color> wins!", s);
		Assert.Contains("Main/btnCenter0/Text: Retry", s);
		s = Play.Taps("Main.OnClickRestart");
		Assert.Contains("Main/infArea/txtVal: Stage 7 / 7", s);
		s = Play.Taps("Main.OnClickBtn1", "AlertViewController.OnPressOKButton");
		Assert.Contains("Camp/txtHead: Unit management", s);
		Play.Start("Camp", dir);
		Assert.Equal((0, 1), (Save.areas[0][6].suuWin, Save.areas[0][6].suuLose));
	}

	[Fact]
	public void SurvivalRoundsKeepARecord()
	{
		string dir = Play.Seed(Battle.SurvivalDeck, Battle.SurvivalOpen);
		// The cursor starts on the last stage, the survival row is the one after it.
		string s = Play.Taps("Camp._tabs 0", "MenuTgl._tglBases 1");
		Assert.Contains("CampBtl/table/Content/cellBase(Clone)/txtTop: survival", s);
		s = Play.Taps("BtlTableViewController.ToCell 2", "CampBtl.OnClickBtn", "Main._tglAuto", "Main.OnClickRestart");
		Assert.Contains("AlertView(Clone)/messageLabel: New record: 1 win!", s);
		s = Play.Taps("AlertViewController.OnPressOKButton", "AlertViewController.OnPressOKButton", "Main.OnClickRestart");
		Assert.Contains("Main/infArea/txtVal: Round 2", s);
		Play.Start("Camp", dir);
		Assert.Equal((1, 1, 650), (Save.survs[1], Save.survNow, Save.Capital));
		Assert.True(Save.flgs[2 + 1]);	// the area's new record waits to be sent to its leaderboard
	}

	[Fact]
	public void AnIssuedQuestIsPlayedThroughItsRoundsAndPaid()
	{
		string dir = Play.Seed(new[] { Battle.FROST_DRAGON, 4 }, () => Save.HasseiQuest(0));
		string s = Play.Taps("Camp._tabs 0", "CampBtl._tabs 1");
		Assert.Contains("CampBtl/CampQuest/table/Content/cellBase(Clone)/txtTitle: Goblin Hunt", s);
		s = Play.Taps("CampQuest.OnClickBtn", "Main._tglAuto", "Main.OnClickRestart");
		Assert.Contains("Main/infArea/txtVal: Round 1 / 2", s);
		Assert.Contains("Goblin Hunt: round 1 cleared!", s);
		s = Play.Taps("AlertViewController.OnPressOKButton", "Main.OnClickRestart", "Main.OnClickRestart");
		Assert.Contains("Main/infArea/txtVal: Round 2 / 2", s);
		Assert.Contains("Quest complete!\\nBonus: Got 300 CP!", s);
		Play.Taps("AlertViewController.OnPressOKButton", "Main.OnClickBtn1");
		Play.Start("Camp", dir);
		Assert.Equal((Save.QSTS.win, 1, -1, 450), (Save.quests[0].sts, Save.quests[0].suuClr, Save.qno, Save.Capital));
	}

	[Fact]
	public void DebugLauncherStartsAnAreaZeroStageAndResetsTheData()
	{
		string dir = Play.Seed(new[] { Battle.KOBOLD, 1 }, () => Play.Won(0, 1));
		Play.Start("DbgBtl", dir);
		string s = Play.Taps("BtlTableViewController.ToCell 1", "DbgBtlMission.OnClickBtn");
		Assert.Contains("Main/infArea/txtVal: Stage 2 / 7", s);
		Play.Start("DbgBtl", dir);
		s = Play.Taps("DbgBtlMission.OnClickBtn1", "AlertViewController.OnPressOKButton");
		Assert.Contains("CampUnit/table/Content/cellBase(Clone)/txtTop: (empty slot)", s);
		Assert.Equal((0, 150), (Save.areas[0][0].suuWin, Save.Capital));
	}
}

// Units and grid taps shared by the battle tests.
static class Battle
{
	public const int GOBLIN = 0, WOLF = 2, FROST_DRAGON = 5, KOBOLD = 20;

	// A deck that wins area 1's survival rounds, and the area cleared far enough to open them.
	public static readonly int[] SurvivalDeck = { FROST_DRAGON, 4, 19, 4, 9, 4 };

	public static void SurvivalOpen()
	{
		Save.activeAreas[1] = true;
		Play.Won(1, 2);
	}

	// The battle's units of a side (0 allies, 1 enemies).
	public static Chara[] Chrs(int side)
	{
		return Scenes.Get<Chara[][]>(Engine.Active(typeof(Main))[0], "chrs")[side];
	}

	// A touch on the grid cell (x, y): press and release.
	public static string[] TapCell(int x, int y)
	{
		List<Component> mass = Engine.Active(typeof(Mas));
		int ix = mass.FindIndex(m => ((Mas)m).PosX == x && ((Mas)m).PosY == y);
		return new[] { "Mas[" + ix + "].MouseDown", "Mas[" + ix + "].MouseUp" };
	}
}
