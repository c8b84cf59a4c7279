/*
 * Seeds a save, drives the game with named taps, and checks the shown text and the saved fields
 * that the battle rules rest on: EXP and levels, damage, ailments, deck swaps, quest limits,
 * bonuses and entry gates. Play.Seed writes the starting data and returns its folder. Play.Taps
 * presses the named buttons, cells and alerts in order and returns the screen as "path: text"
 * lines. Play.Start("Camp", dir) then reloads that folder, so Save holds only what was written.
 * Damage and ailment checks skip the screens: on the units of a started battle they call Chara's
 * methods and Main's private getDamage, the latter through reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules the battle jobs rest on: levels, damage, ailments, decks, quest states and entry gates.
public class BattleRules
{
	// Starts the stage under the Camp cursor with auto on and plays it out.
	static string PlayStage(params string[] more)
	{
		// The extra taps go into the same Taps call, so the returned text covers the battle and
		// whatever those taps bring up afterwards.
		return Play.Taps(new[] { "Camp._tabs 0", "CampBtl.OnClickBtn", "Main._tglAuto", "Main.OnClickRestart" }.Concat(more).ToArray());
	}

	[Fact]
	public void LevelsTakeLevelTimesHundredExpCarryTheRestAndStopAtFour()
	{
		// 290 + a LV 1 goblin (100 / 3 + 27 for its HP) = 350: LV 4 with 50 left over.
		string dir = Play.Seed(new[] { Battle.KOBOLD, 3 }, () => Save.pals[0].ex = 290);
		string s = PlayStage();
		// 100 / 3 is integer division here, so 33 + 27 = 60. Then 290 + 60 = 350, of which LV 3 ×
		// 100 = 300 is spent, leaving 50.
		Assert.Contains("Kobold</color> gained 60 EXP.", s);
		Assert.Contains("Kobold</color> grew to LV 4!", s);
		// At LV 4 a kill gives nothing.
		s = Play.Taps("AlertViewController.OnPressOKButton", "AlertViewController.OnPressOKButton", "Main.OnClickRestart", "Main.OnClickRestart");
		Assert.Contains("Your team</color> wins!", s);
		// Not one "EXP." in the second battle's text shows that no gain line is printed at LV 4.
		Assert.DoesNotContain("EXP.", s);
		Play.Start("Camp", dir);
		// The reload proves that the level and the left-over EXP were written to the save, not
		// only shown.
		Assert.Equal((4, 50), (Save.pals[0].lv, Save.pals[0].ex));
	}

	[Fact]
	public void DamageTakesDefenceOffPhysicalHitsWithAFloorOfOneSameElementIsImmuneAndSanctuaryHalves()
	{
		Play.Seed(new[] { Battle.KOBOLD, 1 });
		Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn");
		Component main = Engine.Active(typeof(Main))[0];
		// getDamage is private, so it is looked up by name. A rename makes GetMethod return null,
		// and the test then fails at Invoke rather than at build time.
		MethodInfo getDamage = typeof(Main).GetMethod("getDamage", BindingFlags.Instance | BindingFlags.NonPublic);
		// Builds a new defender from a species number and level on each call, while the attacker
		// is passed in as it is. Ailments set on the kobold later therefore change only the
		// attacking side.
		int Damage(Chara from, int waza, int kind, int lv = 1)
		{
			var to = new Chara();
			to.Init(kind, lv);
			return (int)getDamage.Invoke(main, new object[] { from, Data.getWazaInf(waza), to });
		}
		Chara kobold = Battle.Chrs(0)[0];
		var fox = new Chara();
		fox.Init(3, 1);
		// Technique numbers handed to Data.getWazaInf.
		const int TACKLE = 0, CLAW = 1, FIREBALL = 4;
		// Kobold ATK 10 + Tackle 3 - goblin DEF 2; against a LV 4 frost dragon (DEF 14) still 1.
		Assert.Equal(11, Damage(kobold, TACKLE, Battle.GOBLIN));
		// 10 + 3 - 14 = -1, which the floor raises to 1.
		Assert.Equal(1, Damage(kobold, TACKLE, Battle.FROST_DRAGON, 4));
		// Fire fox ATK 9 + Fireball 3 ignores DEF, does nothing to a fire young dragon; its Claw does.
		Assert.Equal(12, Damage(fox, FIREBALL, Battle.KOBOLD));
		// The fox's Fireball against species 4, which the comment above calls a fire young dragon:
		// the same element gives 0.
		Assert.Equal(0, Damage(fox, FIREBALL, 4));
		// Claw is physical, so species 4's DEF of 7 comes off: 9 + 5 - 7 = 7.
		Assert.Equal(9 + 5 - 7, Damage(fox, CLAW, 4));
		// An attacker under sanctuary deals half, rounded down.
		kobold.SickStart(Data.SICK.sei, null);
		// 11 / 2 = 5.
		Assert.Equal(5, Damage(kobold, TACKLE, Battle.GOBLIN));
		// The floor of 1 comes before the halving, so 1 / 2 gives 0.
		Assert.Equal(0, Damage(kobold, TACKLE, Battle.FROST_DRAGON, 4));
	}

	[Fact]
	public void AilmentsLastTheirTurnsHalveDefenceOrSpeedAndStop()
	{
		Play.Seed(new[] { Battle.KOBOLD, 1 });
		Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn");
		Chara kobold = Battle.Chrs(0)[0];
		int yami = (int)Data.SICK.yami;
		kobold.SickStart(Data.SICK.yami, null);
		Assert.True(kobold.IsSick(Data.SICK.yami));
		// With the ailment on, getStsDef(false) gives the halved value and getStsDef(true) the
		// full one.
		Assert.Equal((2, 4), (kobold.getStsDef(false), kobold.getStsDef(true)));
		// SICK_TURN 3: three ticks go on, the fourth wears it off.
		Assert.Equal(new[] { false, false, false, true }, new[] { 0, 1, 2, 3 }.Select(i => kobold.SickUpdate(yami)).ToArray());
		kobold.SickStart(Data.SICK.plnt, null);
		// plnt halves speed in the same way: 10 becomes 5.
		Assert.Equal((5, 10), (kobold.getStsSpd(false), kobold.getStsSpd(true)));
		kobold.SickStop(Data.SICK.plnt);
		Assert.False(kobold.IsSick(Data.SICK.plnt));
		// Once SickStop is called, the false reading is back to the full 10.
		Assert.Equal(10, kobold.getStsSpd(false));
	}

	[Fact]
	public void AFullDeckFillsTheAllySideAndTwoUnitsSwapPlaces()
	{
		// Repeats the pair "KOBOLD, LV 1" nine times, filling all nine deck slots.
		string dir = Play.Seed(Enumerable.Range(0, 9).SelectMany(i => new[] { Battle.KOBOLD, 1 }).ToArray());
		string s = Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn");
		// Split yields one piece more than there are matches, hence the - 1. Ten LV 1 labels means
		// the nine allies plus one more unit.
		Assert.Equal(9 + 1, s.Split("Main/baseMini(Clone)/TxtLv: LV 1").Length - 1);
		// (3,0) slot 0 onto (5,2) slot 8, then escape to save.
		Play.Taps(Battle.TapCell(3, 0));
		Play.Taps(Battle.TapCell(5, 2));
		Play.Taps("Main.OnClickRestart", "Main.OnMenuQuit", "AlertViewController.OnPressOKButton");
		Play.Start("Camp", dir);
		// Slot 0 now holds pal 8 and slot 8 holds pal 0. The slots between keep their order.
		Assert.Equal(new[] { 8, 1, 2, 3, 4, 5, 6, 7, 0 }, Save.decks[0]);
	}

	/// <summary>
	/// Each row issues one quest and seeds a two-unit party that breaks that quest's rule.
	/// </summary>
	[Theory]
	[InlineData(1, new[] { 4, 1, Battle.GOBLIN, 1 }, "The total cost of your party is over the limit.")]
	[InlineData(2, new[] { Battle.KOBOLD, 4, Battle.GOBLIN, 1 }, "The total level of your party is over the limit.")]
	[InlineData(3, new[] { Battle.GOBLIN, 1, Battle.GOBLIN, 1 }, "The same species cannot join twice.")]
	public void QuestRulesRefuseAPartyThatBreaksThem(int quest, int[] party, string ng)
	{
		Play.Seed(party, () => Save.HasseiQuest(quest));
		Play.Taps("Camp._tabs 0", "CampBtl._tabs 1", "CampQuest.OnClickBtn");
		// Only the level-limited quest asks a question before the battle screen, so its OK has to
		// come first.
		if (quest == 2) {
			// No EXP in a level-limited quest: asked first.
			Play.Taps("AlertViewController.OnPressOKButton");
		}
		// The party check happens on this press, and the refusal shows as an alert.
		string s = Play.Taps("Main.OnClickRestart");
		Assert.Contains("AlertView(Clone)/messageLabel: " + ng, s);
	}

	[Fact]
	public void QuestFieldPatternsSwitchCellsOffAndTheirUnitsSitOut()
	{
		// Quest 2's ally pattern switches column 5 off: the goblin there neither counts nor fights.
		Play.Seed(new[] { 4, 1 }, () => {
			Save.pals[1] = new Chara();
			Save.pals[1].Init(Battle.GOBLIN, 1);
			// Slots are numbered down each column, with slot = (x - 3) × 3 + y, as the cell taps
			// of the swap tests show. Slot 6 is therefore (5, 0), in column 5.
			Save.decks[0][6] = 1;
			Save.HasseiQuest(1);
		});
		string s = Play.Taps("Camp._tabs 0", "CampBtl._tabs 1", "CampQuest.OnClickBtn", "Main.OnClickRestart");
		// The cost total counts only the units that take part, so the goblin in the switched-off
		// cell adds nothing.
		Assert.Contains("Main/inf2/txtHead: Total cost 300", s);
		Assert.Contains("Main/infTurn/txtVal: / 25", s);
		// A masX of -1 shows the goblin was given no cell.
		Assert.Equal(-1, Battle.Chrs(0)[6].masX);
		// The young dragon's manual turn lists its whole-area technique too.
		Assert.Contains("Main/wazas/tgls2/Label: Inferno", s);
	}

	[Fact]
	public void FirstWinsGiveEachStageBonusOnceAndClearingTheAreaIssuesOnlyItsQuest()
	{
		// A single LV 4 frost dragon, strong enough to win every stage of area 0.
		string dir = Play.Seed(new[] { Battle.FROST_DRAGON, 4 });
		string ok = "AlertViewController.OnPressOKButton";
		string s = PlayStage(ok, ok, "Main.OnClickRestart");
		for (int stg = 1; stg < 7; stg++) {
			// Six more passes after the first stage make seven stages in all, matching "Stage 7 /
			// 7".
			s += Play.Taps("Main.OnClickRestart", ok, ok, ok, "Main.OnClickRestart");
		}
		foreach (string bns in new[] { "You got a bonus of 100 CP!", "You got Demi-human Crest!", "You got Deck 2!", "Soldier can now be summoned!", "Unit slots +1!", "A new area opened: Goblin Cave!", "You cleared Training Ground!" }) {
			Assert.Contains(bns, s);
		}
		Play.Start("Camp", dir);
		Assert.Equal((950, 2, 5, 1), (Save.Capital, Save.decks.Length, Save.SuuStock, Save.SuuStockCanAdd));
		Assert.Equal((1, 1, 1), (Save.SuuItm(Data.KEI_ITM_1), Save.SuuItm(Data.KEI_ITM_2), Save.GetRekiChr(6).asrt));
		Assert.True(Save.activeAreas[1]);
		// Clearing the area moves only quest 0 to start. The other three stay at rest.
		Assert.Equal(new[] { Save.QSTS.start, Save.QSTS.rest, Save.QSTS.rest, Save.QSTS.rest }, Save.quests.Select(q => q.sts).ToArray());
	}

	[Fact]
	public void AWonQuestIsReplayedForHalfThePrize()
	{
		// Quest 0 is issued, played and won before the game starts, so the quest tab offers a
		// replay.
		string dir = Play.Seed(new[] { Battle.FROST_DRAGON, 4 }, () => {
			Save.HasseiQuest(0);
			Save.PlayQuest(0);
			Save.WinQuest(0);
		});
		string s = Play.Taps("Camp._tabs 0", "CampBtl._tabs 1");
		Assert.Contains("CampBtl/CampQuest/btn/Text: Replay", s);
		// 150 is half of the 300 first-time bonus paid in the quest test of BattleJobs.
		Assert.Contains("CampBtl/CampQuest/infStgs1/txtVal: 150", s);
		s = Play.Taps("CampQuest.OnClickBtn", "Main._tglAuto", "Main.OnClickRestart", "AlertViewController.OnPressOKButton", "Main.OnClickRestart", "Main.OnClickRestart");
		Assert.Contains("Bonus: Got 150 CP!", s);
		Play.Start("Camp", dir);
		Save.Quest q = Save.quests[0];
		Assert.Equal((Save.QSTS.win, 2, 2, 2, 300), (q.sts, q.suu, q.suuClr, q.suuHassei, Save.Capital));
	}

	[Fact]
	public void StartIsRefusedWithoutADeckAndWhileTheClearedAreaZeroRests()
	{
		// An empty array seeds no units, so there is no deck to start with.
		Play.Seed(new int[0]);
		string s = Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: Put a monster in a deck first.", s);
		Play.Seed(new[] { Battle.KOBOLD, 1 }, () => {
			for (int i = 0; i < 7; i++) {
				Save.areas[0][i].suuWin = 4;
			}
			// Every stage of area 0 has 4 wins, and its rest began 60 seconds ago.
			Save.areaWaits[0] = Util.GetNowSec() - 60;
		});
		s = Play.Taps("Camp._tabs 0", "CampBtl.OnClickBtn");
		// Only the start of the remaining time is checked, so the exact seconds left do not
		// matter.
		Assert.Contains("AlertView(Clone)/messageLabel: Resting 00:2", s);
		// The rest start is moved back by WAIT_SEC directly in Save, between taps, with no reseed.
		Save.areaWaits[0] = Util.GetNowSec() - Data.WAIT_SEC;
		s = Play.Taps("AlertViewController.OnPressOKButton", "CampBtl.OnClickBtn");
		Assert.Contains("Main/infArea/txtVal: Stage 7 / 7", s);
	}

	[Fact]
	public void JumpingFromAnItemToItsStageBringsTheStageListBackFromTheQuestTab()
	{
		Play.Seed(new[] { Battle.KOBOLD, 1 }, () => {
			Play.Won(0, 4);
			Save.IncItm(2);
			Save.HasseiQuest(0);
		});
		// Goes to the quest tab first, so the jump to a stage has to bring the stage list back.
		Play.Taps("Camp._tabs 0", "CampBtl._tabs 1", "Camp._tabs 2", "ItmTableViewController.ToCell 1", "CampItm.OnClickBtn");
		Assert.NotNull(GameObject.Find("stgs"));
		Assert.Empty(Engine.Active(typeof(CampQuest)));
	}

	[Fact]
	public void ASurvivalRunResumesAtStartUsesElixirsSuspendsAndEndDiscardsIt()
	{
		// The survival run is set up and written by SaveSceneCamp before the game opens, so the
		// game starts straight on the stored round. survNow 1 shows as Round 2.
		string dir = Play.Seed(Battle.SurvivalDeck, () => {
			Battle.SurvivalOpen();
			Save.AddItm(Data.NO_ITM_ELIX, 3);
			Save.survItm = 3;
			Save.pals[0].hp = 1;
			Save.survArea = Main._area = 1;
			Save.survNow = 1;
			Main._noStg = -2;
			Save.SaveSceneCamp();
		});
		// Play.Screen is the screen as it stands, read here with no taps.
		Assert.Contains("Main/infArea/txtVal: Round 2", Play.Screen);
		Assert.Contains("Your deck is fully healed.", Play.Taps("Main.OnClickBtnItm", "AlertViewController.OnPressOKButton"));
		// End, then suspend: the game closes and the next start resumes round 2.
		Play.Taps("AlertViewController.OnPressOKButton", "Main.OnClickBtn1", "AlertViewController.OnPressOKButton", "AlertViewController.OnPressOKButton");
		Assert.True(Engine.Quitting);
		Play.Start("Camp", dir);
		Assert.Contains("Main/infArea/txtVal: Round 2", Play.Screen);
		// After the resume the run is still on round 2, and one of the three elixirs is used up.
		Assert.Equal((1, 2), (Save.survNow, Save.SuuItm0(Data.NO_ITM_ELIX)));
		// End discards the run.
		Play.Taps("Main.OnClickBtn1", "AlertViewController.OnPressOKButton", "AlertViewController.OnPressCancelButton");
		Play.Start("Camp", dir);
		// A survArea of -1 after the reload means no run is stored.
		Assert.Equal(-1, Save.survArea);
	}

	[Fact]
	public void TheSurvivalRowOffersStartEvenAfterALockedStage()
	{
		// Every area cleared enough to open area 0's survival while its stage 4 is still locked.
		Play.Seed(new[] { Battle.KOBOLD, 1 }, () => {
			// Area 0 is left out of this loop. Its stage wins are set just below.
			for (int i = 1; i < Data.AREA_NM.Length; i++) {
				Play.Won(i, Data.GetSuuStg(i));
			}
			Save.areas[0][0].suuWin = 4;
			Save.areas[0][1].suuWin = 3;
		});
		// Area 0 has seven stages, indexed 0 to 6, so cell 7 is the survival row after them.
		// Moving to cell 3 first puts the cursor on a stage before the jump.
		Play.Taps("Camp._tabs 0", "BtlTableViewController.ToCell 3");
		string s = Play.Taps("BtlTableViewController.ToCell 7");
		Assert.Contains("CampBtl/infStgs0/txtHead: Record", s);
		// The start button text shows the row can be entered, even though a stage before it is
		// still locked.
		Assert.Contains("CampBtl/btn/Text: Start battle", s);
	}
}
