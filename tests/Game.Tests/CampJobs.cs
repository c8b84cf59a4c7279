/*
 * Drives the camp scene end to end through Play, one test per job. Each test starts a game process
 * in a fresh temporary save folder, feeds tap lines to the host, and checks the text the screen
 * printed. Many tests then pass the returned folder back to Play.Start, which acts as a relaunch
 * on the same phone. After a relaunch, a test can read Save's statics straight away to prove the
 * change reached the disk. A tap line names either a handler to call or a member plus an argument,
 * such as a tab index or a list row.
 */
using UnityEngine;
using Xunit;

// The camp's jobs, played as taps from the start.
public class CampJobs
{
	[Fact]
	public void TitleShowsTheVersionKeepsTheSoundToggleAndOpensItsTestAlert()
	{
		// The folder is kept so the second Start below relaunches on the same phone and finds the
		// mute preference written by the toggle.
		string dir = Play.Start("Title");
		Assert.Contains("BtnSound/Label: Ver.1.1.7", Play.Screen);
		// Play.Taps clears the screen buffer first, so the returned text holds only what these
		// taps printed, here the test alert opened by the first title button.
		string alert = Play.Taps("Title.OnBtn0");
		Assert.Contains("AlertView(Clone)/titleLabel: テスト", alert);
		Assert.Contains("AlertView(Clone)/btns/okButton/Text: OK", alert);
		Play.Taps("AlertViewController.OnPressOKButton");
		// Pressing OK must remove the alert, so no AlertViewController may stay active.
		Assert.Empty(Engine.Active(typeof(AlertViewController)));
		Play.Taps("Title._btnSound");

		// Relaunch into Title: the stored "mute" value of 1 must bring the sound toggle back
		// switched off.
		Play.Start("Title", dir);
		Assert.Equal(1, PlayerPrefs.GetInt("mute"));
		Assert.False(Scenes.Get<UnityEngine.UI.Toggle>(Engine.Active(typeof(Title))[0], "_btnSound").isOn);
	}

	[Fact]
	public void CampStartsANewPlayerOnTheUnitsTab()
	{
		// With no arguments, Start opens Camp on a new folder and a new save server, so this is
		// the screen a first-time player sees.
		Play.Start();
		string screen = Play.Screen;
		Assert.Contains("Camp/txtHead: Unit management", screen);
		Assert.Contains("Camp/baseTab/tab3/Label: Monster Book", screen);
		// A new player starts with 150 CP. One Kobold summon costs 100, which is why later tests
		// expect 50.
		Assert.Contains("CampUnit/capital/txt: 150", screen);
		Assert.Contains("CampUnit/table/Content/cellBase(Clone)/txtTop: (empty slot)", screen);
		Assert.Contains("CampUnit/btn/Text: Summon", screen);
	}

	[Fact]
	public void TabsSwitchTheHeaderAndMarkWhatIsNew()
	{
		Play.Start();
		// Opening the battle tab puts the New mark on baseTab tab1 but not on tab0. Tab0 only gets
		// its mark once a unit is summoned.
		string btl = Play.Taps("Camp._tabs 0");
		Assert.Contains("Camp/txtHead: Battle", btl);
		Assert.Contains("Camp/baseTab/tab1/New/Text: New!", btl);
		Assert.DoesNotContain("tab0/New", btl);
		Play.Taps("Camp._tabs 1");
		string summoned = Play.Taps(Play.Summon);
		Assert.Contains("Camp/baseTab/tab0/New/Text: New!", summoned);
		Assert.Contains("Camp/txtHead: Items", Play.Taps("Camp._tabs 2"));
		// After moving on to the items tab, the units tab's _newTabUnit marker must be hidden
		// again.
		Assert.False(Scenes.Get<AnmNew>(Camp.Instance, "_newTabUnit").gameObject.activeSelf);
	}

	[Fact]
	public void UnitListFiltersByStockDeckAndLevel()
	{
		// Two Kobolds at LV 1 and LV 2 fill stock slots 0 and 1 and both go into deck 1. The extra
		// seeding then empties deck 1's second slot (255 marks an empty deck slot), so only the LV
		// 1 unit stays in the deck.
		Play.Seed(new[] { Battle.KOBOLD, 1, Battle.KOBOLD, 2 }, () => Save.decks[0][1] = 255);
		// Option 1 of the first menu lists units kept only in stock: the LV 2 unit shows and the
		// LV 1 deck member does not.
		string stock = Play.Taps("MenuTgl[0]._tglBases2 1");
		Assert.Contains("txtBottom: LV 2", stock);
		Assert.DoesNotContain("LV 1", stock);
		// Option 2 lists deck members instead, so the LV 1 unit shows with its deck label and the
		// LV 2 one is gone.
		string deck = Play.Taps("MenuTgl[0]._tglBases2 2");
		Assert.Contains("txtDeck0: Deck 1", deck);
		Assert.DoesNotContain("LV 2", deck);
		// The first menu goes back to option 0 (everything) and the second menu picks option 2,
		// which keeps the LV 2 unit.
		string lv2 = Play.Taps("MenuTgl[0]._tglBases2 0", "MenuTgl[1]._tglBases2 2");
		Assert.Contains("txtBottom: LV 2", lv2);
		// Only the text after the last "> MenuTgl" marker is checked, which is the list drawn
		// after the second menu's tap; empty slots must be filtered out of it.
		Assert.DoesNotContain("(empty slot)", lv2.Substring(lv2.LastIndexOf("> MenuTgl")));
	}

	[Fact]
	public void MonsterDetailShowsStatsAndTechniques()
	{
		Play.Start();
		Play.Taps(Play.Summon);
		// The same button that summons on an empty slot opens the detail popup once the selected
		// row holds a unit.
		string detail = Play.Taps("CampUnit.OnClickBtn");
		Assert.Contains("PopupChrDetail(Clone)/Sts/sts0/txtNm: Kobold", detail);
		// A freshly summoned LV 1 Kobold shows a maximum HP of 40.
		Assert.Contains("PopupChrDetail(Clone)/Sts/sts0/txtHpMax: / 40", detail);
		Assert.Contains("PopupChrDetail(Clone)/Sts/wazas/tgls1/Label: Rock Throw", detail);
		Play.Taps("PopupChrDetail.OnPressOKButton");
		Assert.Empty(Engine.Active(typeof(PopupChrDetail)));
	}

	[Fact]
	public void DeckEditingPutsAUnitInAndOutAndSavesIt()
	{
		string dir = Play.Start();
		Play.Taps(Play.Summon);
		// The deck row's toggle adds the selected unit, raising deck 1 from 0 to 1 of its 9 slots.
		Assert.Contains("CampUnit/menuDeck/rowBases0/txt: Deck 1 (1/9)", Play.Taps("MenuDeckRow._tgl"));
		// After a relaunch, the first slot of deck 1 holding 0 means it points at stock slot 0.
		Play.Start("Camp", dir);
		Assert.Equal(0, Save.decks[0][0]);
		// Toggling the same row again takes the unit back out, returning the count to 0/9.
		Assert.Contains("CampUnit/menuDeck/rowBases0/txt: Deck 1 (0/9)", Play.Taps("MenuDeckRow._tgl"));
		Play.Start("Camp", dir);
		// After a second relaunch, Save.AriDeckIn must read false because the removal was saved
		// too.
		Assert.False(Save.AriDeckIn());
	}

	[Fact]
	public void SummonPaysCapitalAndAddsTheMonster()
	{
		string dir = Play.Start();
		// On the empty slot the new player starts with, the button opens the summon list, which
		// prices a Kobold at 100 CP.
		string popup = Play.Taps("CampUnit.OnClickBtn");
		Assert.Contains("PopupZknTableView(Clone)/unitTable/Content/cellBase(Clone)/txtBottom: CP 100", popup);
		string ask = Play.Taps("PopupZknTableView.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: Summon Kobold for 100 CP?", ask);
		string done = Play.Taps("AlertViewController.OnPressOKButton");
		// Capital falls from 150 to 50, and the summoned Kobold fills the first stock row.
		Assert.Contains("CampUnit/capital/txt: 50", done);
		Assert.Contains("CampUnit/table/Content/cellBase(Clone)/txtTop: Kobold", done);
		// Confirming the summon also closes the summon list popup.
		Assert.Empty(Engine.Active(typeof(PopupZknTableView)));
		Play.Start("Camp", dir);
		// After the relaunch, the saved capital, stock slot 0's kind, and the Kobold's first suus
		// counter (1) must all come back.
		Assert.Equal(new object[] { 50, Battle.KOBOLD, 1 }, new object[] { Save.Capital, Save.pals[0].kind, Save.GetRekiChr(Battle.KOBOLD).suus[0] });
	}

	[Fact]
	public void ResearchTurnsTwoLevel4KoboldsIntoAHobgoblin()
	{
		// Two LV 4 Kobolds fill deck 1, the Kobold is recorded as met, and item 1 is added. These
		// are the inputs research 21 needs.
		string dir = Play.Seed(new[] { Battle.KOBOLD, 4, Battle.KOBOLD, 4 }, () => {
			Save.IncSuuReki(Battle.KOBOLD, 0);
			Save.IncItm(1);	// the Demi lineage's crest
		});
		Play.Taps("Camp._tabs 3");
		// Moving the Zukan to cell 21 selects that entry, whose button now offers research.
		Assert.Contains("CampZkn/btn/Text: Start research", Play.Taps("ZknTableViewController.ToCell 21"));
		Play.Taps("CampZkn.OnClickBtn", "PopupKenkyuu.OnClickBtnGo");
		string done = Play.Taps("AlertViewController.OnPressOKButton");
		Assert.Contains("AlertView(Clone)/messageLabel: Hobgoblin can now be summoned!", done);
		Play.Taps("AlertViewController.OnPressOKButton", "PopupKenkyuu.OnPressOKButton");
		Play.Start("Camp", dir);
		// asrt 1 marks entry 21 as researched, and both source Kobolds come back at LV 1.
		Assert.Equal(new object[] { 1, 1, 1 }, new object[] { Save.GetRekiChr(21).asrt, Save.pals[0].lv, Save.pals[1].lv });
	}

	[Fact]
	public void ZukanCountsWhatWasMetAndRemembersTheLineageFilter()
	{
		string dir = Play.Start();
		string all = Play.Taps("Camp._tabs 3");
		// A new player has met one of 23 kinds, and the full list includes entries of other
		// lineages.
		Assert.Contains("CampZkn/infKei/txtSuu: 1 / 23 kinds", all);
		Assert.Contains("CampZkn/table/Content/cellBase(Clone)/txtBottomRight: [Beast]", all);
		string demi = Play.Taps("MenuTgl._tglBases2 1");
		// Option 1 of the lineage menu narrows the count to 5 kinds and removes the [Beast]
		// entries.
		Assert.Contains("CampZkn/infKei/txtSuu: 1 / 5 kinds", demi);
		Assert.DoesNotContain("[Beast]", demi);

		// After a relaunch, the lineage filter chosen before is still applied when the tab opens.
		Play.Start("Camp", dir);
		Assert.Contains("CampZkn/infKei/txtSuu: 1 / 5 kinds", Play.Taps("Camp._tabs 3"));
	}

	[Fact]
	public void ItemsTabJumpsToTheStageWhereAnItemDrops()
	{
		Play.Seed(new int[0], () => {
			for (int s = 0; s < 4; s++) {
				// Stages 0 to 3 of the first area are won 1, 2, 3 and 4 times, so the fourth stage
				// has been played.
				Save.areas[0][s].suuWin = s + 1;
			}
			Save.IncItm(2);	// Magic Core, dropped by stage 4 of the first area
		});
		// Straight from the units tab Camp opens on: the battle tab has not been opened yet.
		Play.Taps("Camp._tabs 2");
		ItmTableViewController table = (ItmTableViewController)Engine.Active(typeof(ItmTableViewController))[0];
		// A cell's left edge plus the content's scroll offset gives its x position in the view, so
		// it changes as the table scrolls.
		float InView(int ix) => table.GetTableViewCellAtIx(ix).Left.x + table.CachedScrollRect.content.anchoredPosition.x;
		float first = InView(0);
		string itm = Play.Taps("ItmTableViewController.ToCell 1");
		// The picked item's cell comes to where the first one was.
		Assert.Equal(first, InView(1));
		Assert.Contains("CampItm/txtPlace: Training Ground stage 4", itm);
		Assert.Contains("CampItm/btn/Text: Go to stage", itm);
		string stg = Play.Taps("CampItm.OnClickBtn");
		// Play.Start sends console errors into the same writer, so an exception raised while
		// jumping to the unbuilt battle tab would appear here.
		Assert.DoesNotContain("Exception", stg);
		Assert.Contains("Camp/txtHead: Battle", stg);
		// The jump lands on the battle tab with stage 4 selected.
		Assert.Contains("CampBtl/infStgs0/txtVal: 4", stg);
	}

	[Fact]
	public void RewardedVideoGivesElixirsAnAdClosedEarlyGivesNoneAndAFailedLoadIsAskedForAgain()
	{
		string dir = Play.Start();
		string itm = Play.Taps("Camp._tabs 2");
		Assert.Contains("CampItm/txtEx: Not obtained yet. Watch a video to get some.", itm);
		Assert.Contains("CampItm/btn/Text: Get more", itm);
		// With no elixirs yet, the item tab still shows its button so a video can be watched.
		Assert.True(Scenes.Get<GameObject>(Engine.Active(typeof(CampItm))[0], "_btn").activeInHierarchy);
		Play.Taps("CampItm.OnClickBtn");
		string got = Play.Taps("AlertViewController.OnPressOKButton");
		int suu = Save.SuuItm0(Data.NO_ITM_ELIX);
		// The reward is a count from 1 to 4, so the actual value is read back and reused in the
		// texts and in the final check.
		Assert.InRange(suu, 1, 4);
		Assert.Contains("AlertView(Clone)/messageLabel: Elixirs received: " + suu, got);
		Assert.Contains("CampItm/txtSuu: Owned: " + suu, got);
		Play.Taps("AlertViewController.OnPressOKButton");

		// From here on, every ad is closed before its end and the next load fails.
		GoogleMobileAds.Api.RewardBasedVideoAd.CloseEarly = true;
		GoogleMobileAds.Api.RewardBasedVideoAd.NoNetwork = true;	// the next ad fails to load
		Play.Taps("CampItm.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: The video was not watched to the end.", Play.Taps("AlertViewController.OnPressOKButton"));
		// Back online: the first try finds no ad and asks for one, the next one plays.
		GoogleMobileAds.Api.RewardBasedVideoAd.NoNetwork = false;
		// Back online, the first press finds no ad loaded (the failed load left none), so it
		// reports this and asks for one.
		Play.Taps("AlertViewController.OnPressOKButton", "CampItm.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: No video is ready now.", Play.Taps("AlertViewController.OnPressOKButton"));
		// The next press plays the requested ad, which is still closed early, so again nothing is
		// given.
		Play.Taps("AlertViewController.OnPressOKButton", "CampItm.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: The video was not watched to the end.", Play.Taps("AlertViewController.OnPressOKButton"));
		Play.Start("Camp", dir);
		// After the relaunch, the elixir count is still the first reward: neither early close
		// added any.
		Assert.Equal(suu, Save.SuuItm0(Data.NO_ITM_ELIX));
	}

	[Fact]
	public void RewardRowAddsAStockSlot()
	{
		// One addable slot makes the units list show an extra reward row after the 3 stock rows,
		// at index 3.
		string dir = Play.Seed(new int[0], () => Save.SuuStockCanAdd = 1);
		Assert.Contains("CampUnit/table/Content/cellBase(Clone)/txtBottom: Add a unit slot", Play.Screen);
		// Selecting that row turns the units button into a watch-video button.
		Assert.Contains("CampUnit/btn/Text: Watch", Play.Taps("UnitTableViewController.ToCell 3"));
		Play.Taps("CampUnit.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: Unit slots +1!", Play.Taps("AlertViewController.OnPressOKButton"));
		Play.Start("Camp", dir);
		// Stock grows from 3 to 4 slots and SuuStockAdded counts the slot. The reward row
		// disappears because no more can be added.
		Assert.Equal(new[] { 4, 1 }, new[] { Save.SuuStock, Save.SuuStockAdded });
		Assert.DoesNotContain("Add a unit slot", Play.Screen);
	}

	[Fact]
	public void AchievementsFilterByCategoryAndObtainedOnly()
	{
		Play.Seed(new int[0], () => Play.Won(0, 7));	// every stage of the first area won at LV 1: badge No.1
		Play.Taps("Camp._tabs 2");
		string sg = Play.Taps("CampItm._tabs 1");
		// Only badge No.1 is earned out of 220, and it shows in the list.
		Assert.Contains("CampItm/CampSg/infHead/txtHead: 1 / 220", sg);
		Assert.Contains("CampItm/CampSg/table/Content/cellBase(Clone)/txt1: Training Ground Novice", sg);
		// The list shows more than one cell because unearned badges are listed too.
		Assert.True(Engine.Active(typeof(SgTableViewCell)).Count > 1);
		// _tglSumi keeps only earned badges, which leaves the single one.
		Play.Taps("CampSg._tglSumi");
		Assert.Single(Engine.Active(typeof(SgTableViewCell)));
		// Turning the filter off and choosing category 2 shows that category's first badge, No.50,
		// which is not earned.
		string cat = Play.Taps("CampSg._tglSumi", "MenuTgl._tglBases2 2");
		Assert.Contains("CampItm/CampSg/table/Content/cellBase(Clone)/txt0: No.50", cat);
		Assert.Contains("CampItm/CampSg/txtEx: Not achieved yet.", cat);
		// With earned-only on in a category where nothing is earned, no badge table controller
		// stays active.
		Play.Taps("CampSg._tglSumi");
		Assert.Empty(Engine.Active(typeof(SgTableViewController)));
	}
}
