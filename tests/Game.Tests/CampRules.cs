/*
 * Checks the Save rules that camp jobs depend on: research conditions, how deck slots are filled
 * and emptied, and the capital check on a summon. Most tests call Save's methods directly after
 * Play.Start sets up a new player. Research with an item and the summon refusal are played as taps
 * on a seeded save, and their results are read back after a relaunch where needed.
 */
using System.Linq;
using Xunit;

// The rules the camp's jobs rest on: research, decks, the summon's capital check and its list's menus.
public class CampRules
{
	/// <summary>
	/// Puts a new Kobold of the given level into a stock slot, replacing whatever was there.
	/// </summary>
	static void Kobold(int slot, int lv)
	{
		Chara chr = new Chara();
		chr.Init(Battle.KOBOLD, lv);
		Save.pals[slot] = chr;
	}

	[Fact]
	public void ResearchNeedsTheLineageItemAndLevel4Sources()
	{
		Play.Start();
		// Hobgoblin (21) = Kobold + Kobold; Kobold Shaman (22) = Kobold + the Magic Core (item 2); both are Demi (crest: item 1).
		Kobold(0, 4);
		// With the second argument left out, one LV 4 Kobold is enough. Passing true also requires
		// both sources at LV 4.
		Assert.True(Save.KanouKenkyuu(21));
		Assert.False(Save.KanouKenkyuu(21, true));	// one level-4 Kobold of the two
		Assert.False(Save.YuusenKenkyuu(21));
		// A LV 3 second Kobold still fails. Only replacing it with a LV 4 one satisfies both
		// checks.
		Kobold(1, 3);
		Assert.False(Save.KanouKenkyuu(21, true));
		Kobold(1, 4);
		Assert.True(Save.KanouKenkyuu(21, true));
		Assert.True(Save.YuusenKenkyuu(21));

		// Without item 1, entry 21 counts as impossible even under the all-lineages filter.
		Assert.False(Save.IsMaybeKenkyuu(Data.getChrInf(21), Data.KEITOU.all, true));	// no crest
		Assert.False(Save.AriKenkyuu(Data.KEITOU.all));
		Save.IncItm(1);
		Assert.True(Save.IsMaybeKenkyuu(Data.getChrInf(21), Data.KEITOU.all, true));
		Assert.False(Save.IsMaybeKenkyuu(Data.getChrInf(21), Data.getChrInf(Battle.WOLF).Keitou, true));	// another lineage's filter
		Assert.False(Save.KanouKenkyuu(22, true));	// no core
		Save.IncItm(2);
		Assert.True(Save.KanouKenkyuu(22, true));
		Save.RekiChara rc = Save.GetRekiChr(21);
		// Setting asrt to 1 marks entry 21 as researched, and the changed record is written back
		// with SetRekiChr.
		rc.asrt = 1;
		Save.SetRekiChr(21, rc);
		Assert.False(Save.IsMaybeKenkyuu(Data.getChrInf(21), Data.KEITOU.all, true));	// already researched
	}

	[Fact]
	public void ResearchWithTheCoreWarnsAndUsesItUp()
	{
		// A single LV 4 Kobold plus items 1 and 2 is what research 22 needs.
		string dir = Play.Seed(new[] { Battle.KOBOLD, 4 }, () => {
			Save.IncSuuReki(Battle.KOBOLD, 0);
			Save.IncItm(1);
			Save.IncItm(2);
		});
		Play.Taps("Camp._tabs 3", "ZknTableViewController.ToCell 22", "CampZkn.OnClickBtn");
		Assert.Contains("\\nA rare item will be used up.", Play.Taps("PopupKenkyuu.OnClickBtnGo"));
		Assert.Contains("Kobold Shaman can now be summoned!", Play.Taps("AlertViewController.OnPressOKButton"));
		Play.Start("Camp", dir);
		// Afterwards entry 22 is researched, item 2 has dropped to 0, item 1 is kept at 1, and the
		// source Kobold is back at LV 1.
		Assert.Equal(new[] { 1, 0, 1, 1 }, new[] { Save.GetRekiChr(22).asrt, Save.SuuItm0(2), Save.SuuItm0(1), Save.pals[0].lv });
	}

	[Fact]
	public void DeckTakesAUnitIntoItsFirstEmptySlotAndAFullDeckRefuses()
	{
		string dir = Play.Start();
		// Ten stock slots, each holding a LV 1 Kobold, so DeckOn has real units to place.
		Save.SuuStock = 10;
		for (int i = 0; i < 10; i++) {
			Kobold(i, 1);
		}
		// DeckOn writes into the deck's first empty slot, so 4 lands in slot 0 and 7 in slot 1,
		// and slot 2 stays 255.
		Save.DeckOn(0, 4);
		Save.DeckOn(0, 7);
		Assert.Equal(new[] { 4, 7, 255 }, Save.decks[0].Take(3));
		Save.DeckOff(0, 4);
		// Slot 0, emptied by DeckOff, is the first empty one again, so unit 2 takes it.
		Save.DeckOn(0, 2);
		Assert.Equal(new[] { 2, 7, 255 }, Save.decks[0].Take(3));
		Save.IncDeck();
		Save.DeckOn(1, 7);
		// The one-argument DeckOff removes unit 7 from every deck, including deck 2 created by
		// IncDeck.
		Save.DeckOff(7);
		Assert.DoesNotContain(7, Save.decks[0].Concat(Save.decks[1]));

		// Units 0 to 8 fill all 9 slots of deck 1, which is then saved and relaunched.
		for (int i = 0; i < 9; i++) {
			Save.decks[0][i] = i;
		}
		Save.SaveDt();
		Play.Start("Camp", dir);
		Assert.Contains("CampUnit/menuDeck/rowBases0/txt: Deck 1 (9/9)", Play.Screen);
		string full = Play.Taps("UnitTableViewController.ToCell 9");
		Assert.Contains("CampUnit/menuDeck/rowBases0/txtTgl: FULL", full);
		// With the deck full, DeckOn leaves unit 9 out instead of replacing a member.
		Save.DeckOn(0, 9);
		Assert.DoesNotContain(9, Save.decks[0]);
	}

	[Fact]
	public void SummonRefusesWhenCapitalIsShortAndTheOpenListFiltersAndSorts()
	{
		Play.Seed(new int[0], () => {
			// 79 CP is less than the 100 CP a Kobold costs. Marking Goblin and Wolf as researched
			// puts three kinds in the summon list.
			Save.Capital = 79;
			foreach (int kind in new[] { Battle.GOBLIN, Battle.WOLF }) {
				Save.RekiChara rc = Save.GetRekiChr(kind);
				rc.asrt = 1;
				Save.SetRekiChr(kind, rc);
			}
		});
		Play.Taps("CampUnit.OnClickBtn", "PopupZknTableView.OnClickBtn");
		Assert.Contains("AlertView(Clone)/messageLabel: Not enough CP.", Play.Taps("AlertViewController.OnPressOKButton"));
		// The refused summon leaves capital unchanged and stock slot 0 empty.
		Assert.Equal(79, Save.Capital);
		Assert.Null(Save.pals[0]);
		// The popup's menus (lineage, then sort) act on the open popup: Demi lists no Wolf, SPD puts the Wolf last.
		string demi = Play.Taps("AlertViewController.OnPressOKButton", "MenuTgl[3]._tglBases2 1");
		Assert.Contains("PopupZknTableView(Clone)/unitTable/Content/cellBase(Clone)/txtTop: Goblin", demi);
		Assert.DoesNotContain("Wolf", demi);
		string spd = Play.Taps("MenuTgl[3]._tglBases2 0", "MenuTgl[2]._tglBases2 5");
		// (.|\n)* lets the pattern span lines. Within the text after the last menu tap, Kobold
		// must appear before Wolf.
		Assert.Matches("txtTop: Kobold(.|\n)*txtTop: Wolf", spd.Substring(spd.LastIndexOf("> MenuTgl")));
	}
}
