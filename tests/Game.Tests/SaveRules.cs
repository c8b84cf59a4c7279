/*
 * Checks the binary save rules that the save jobs depend on. BinSave and BinLoad must round-trip
 * the progress, including states kept only during a survival run or a quest battle. OldSave writes
 * byte streams the way older format versions did, field by field, so BinLoad's upgrades can be
 * checked version by version. Further tests cover the net-save id encoding and a save file that
 * cannot be read. Play.NewPlayer is enough for the format tests because they need no scene.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The rules the save jobs rest on: the save format and its upgrades, the net-save id, an unreadable save.
public class SaveRules
{
	/// <summary>
	/// Builds a unit with every saved stat set explicitly, so the round trip can compare each one.
	/// </summary>
	static Chara Unit(int kind, int lv, int ex, int hp, int cp)
	{
		Chara chr = new Chara();
		chr.Init(kind, lv, ex, hp, cp);
		return chr;
	}

	[Fact]
	public void BinSaveAndBinLoadRoundTripTheProgress()
	{
		Play.NewPlayer();
		Save.Capital = 1234;
		Save.pals[0] = Unit(4, 3, 25, 7, 2);
		Save.pals[2] = Unit(9, 1, 0, 1, 0);
		Save.IncDeck();
		Save.decks[1][3] = 2;
		Save.activeAreas[5] = true;
		Save.areas[5][11] = new Save.Area { suuWin = 3, suuLose = 1 };
		Save.AddItm(14, 2);
		Save.Quest q = Save.quests[1];
		q.sts = Save.QSTS.win;
		q.suuClr = 2;
		Save.quests[1] = q;
		// a survival run in progress keeps the units' hp and cp
		Save.survArea = 3;
		Save.survNow = 4;
		Save.survItm = 2;
		Save.survs[3] = 15;
		Save.survSumis[3] = 1;
		Save.areaWaits[3] = 99;
		byte[] bin = Save.BinSave(true);

		Save.ClearDt();
		Save.BinLoad(bin);
		Chara a = Save.pals[0], b = Save.pals[2];
		Assert.Equal(new[] { 4, 3, 25, 7, 2, 9, 1 }, new[] { a.kind, a.lv, a.ex, a.hp, a.cp, b.kind, b.lv });
		Assert.Null(Save.pals[1]);
		// MaxCapital comes back as 1234 although only Capital was set. The second deck's slot 0
		// comes back as 255, meaning empty.
		Assert.Equal(new[] { 1234, 1234, 2, 2, 255 }, new[] { Save.Capital, Save.MaxCapital, Save.decks.Length, Save.decks[1][3], Save.decks[1][0] });
		Assert.True(Save.activeAreas[5]);
		Assert.Equal(new[] { 3, 1 }, new[] { Save.areas[5][11].suuWin, Save.areas[5][11].suuLose });
		// SuuItm0 gives 2 for the item that was added and -1 for an item never obtained.
		Assert.Equal(new[] { 2, -1 }, new[] { Save.SuuItm0(14), Save.SuuItm0(15) });
		Assert.Equal(new object[] { Save.QSTS.win, 2 }, new object[] { Save.quests[1].sts, Save.quests[1].suuClr });
		Assert.Equal(new[] { 3, 4, 2, 15, 1, 99 }, new[] { Save.survArea, Save.survNow, Save.survItm, Save.survs[3], Save.survSumis[3], Save.areaWaits[3] });

		// no run in progress: the units come back healed, and survArea -1 survives its byte
		Save.survArea = -1;
		bin = Save.BinSave(true);
		Save.ClearDt();
		Save.BinLoad(bin);
		Assert.Equal(-1, Save.survArea);
		// Without a run in progress, the loaded unit's hp and cp equal its maximum values.
		Assert.Equal(new[] { Save.pals[0].getStsMhp(), Save.pals[0].getStsMcp() }, new[] { Save.pals[0].hp, Save.pals[0].cp });

		// a quest battle in progress keeps them too
		Save.pals[0].hp = 7;
		// qno 1 marks a quest battle in progress, which keeps hp 7 just as a survival run would.
		Save.qno = 1;
		bin = Save.BinSave(true);
		Save.ClearDt();
		Save.BinLoad(bin);
		Assert.Equal((1, 7), (Save.qno, Save.pals[0].hp));
	}

	// A save as versions 12..30 wrote it: a level-2 Fire Fox (hp, cp 1), items 1 (a crest) and 2 (used up to 0),
	// area 9 stage 6 and area 5 stage 12 won, survival record 4 in area 11.
	static byte[] OldSave(int v)
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		// The header fields come first; every later field follows in the order BinLoad reads it.
		w.Write(v); w.Write(0L); w.Write(v); w.Write(1234567L); w.Write("OLD"); w.Write("abcdefghi");
		w.Write(500);
		// Fields are written only from the version that introduced them, so each v gives the exact
		// layout of that version.
		if (v >= 28) w.Write(800);
		w.Write(3);
		if (v >= 27) { w.Write(0); w.Write(0); }
		for (int i = 0; i < Data.getSuuChr(); i++) {
			w.Write((byte)(i == 3 ? 3 : 0));
			for (int s = 0; s < 4; s++) w.Write((short)0);
		}
		w.Write((byte)3); w.Write((byte)2);
		// The experience field is a byte before version 14 and a short from then on.
		if (v >= 14) w.Write((short)10); else w.Write((byte)10);
		if (v >= 19) w.Write((byte)1);
		if (v >= 21) w.Write((byte)1);
		// The remaining stock slots are written as 255, which means empty.
		for (int i = 1; i < Save.MAX_STOCK; i++) w.Write((byte)255);
		w.Write(30);
		// In the 30-entry item list, items 1 and 2 are written as 0 (obtained, none left) and
		// every other item as 255.
		for (int i = 0; i < 30; i++) w.Write((byte)(i == 1 || i == 2 ? 0 : 255));
		w.Write(10);
		for (int i = 0; i < 10; i++) w.Write((short)3);
		w.Write(20);
		for (int i = 0; i < 20; i++) w.Write(false);
		w.Write(1); w.Write((byte)9);
		for (int i = 0; i < 9; i++) w.Write((byte)255);
		int suuArea = Data.GetSuuArea();
		w.Write(suuArea);
		for (int a = 0; a < suuArea; a++) {
			w.Write(true);
			w.Write((byte)Data.GetSuuStg(a));
			for (int s = 0; s < Data.GetSuuStg(a); s++) {
				// Stage index 5 of area 9 and index 11 of area 5 each get one win, matching stages
				// 6 and 12 in the note above.
				w.Write((short)((a == 9 && s == 5) || (a == 5 && s == 11) ? 1 : 0));
				w.Write((short)0);
			}
		}
		if (v >= 18) {
			w.Write((byte)255); w.Write(0);
			// Only area 11 gets a survival record, 4.
			for (int a = 0; a < suuArea; a++) w.Write(a == 11 ? 4 : 0);
		}
		if (v >= 26) { w.Write((short)-1); w.Write((byte)0); w.Write((short)0); }
		return ms.ToArray();
	}

	[Fact]
	public void BinLoadUpgradesOlderSaves()
	{
		// version 12: crests used up come back, the stage 9-6 stock slot and the stage 5-12 item are granted
		Play.NewPlayer();
		Save.BinLoad(OldSave(12));
		Chara ff = Save.pals[0];
		Assert.Equal(new[] { 3, 2, 10, ff.getStsMhp() }, new[] { ff.kind, ff.lv, ff.ex, ff.hp });
		// Version 12 has no maximum-capital field, so MaxCapital takes the capital of 500. The
		// stage 9-6 win adds a fourth stock slot and leaves one more to add.
		Assert.Equal(new[] { 500, 500, 4, 1 }, new[] { Save.Capital, Save.MaxCapital, Save.SuuStock, Save.SuuStockCanAdd });
		// Item 1 comes back to 1, item 2 stays at 0, item 7 is granted for the stage 5-12 win, and
		// item 3 stays never-obtained at -1.
		Assert.Equal(new[] { 1, 0, 1, -1 }, new[] { Save.SuuItm0(1), Save.SuuItm0(2), Save.SuuItm0(7), Save.SuuItm0(3) });
		Assert.Equal(1, Save.areas[5][11].suuWin);
		Assert.False(Save.flgs[13]);

		// version 29: only the survival record's flag is still missing
		Play.NewPlayer();
		Save.BinLoad(OldSave(29));
		// Version 29 reads MaxCapital 800 directly and grants nothing, so stock stays at 3 and
		// item 1 stays at 0.
		Assert.Equal(new[] { 500, 800, 3, 0 }, new[] { Save.Capital, Save.MaxCapital, Save.SuuStock, Save.SuuStockCanAdd });
		Assert.Equal(new[] { 0, -1 }, new[] { Save.SuuItm0(1), Save.SuuItm0(7) });
		Assert.True(Save.flgs[13]);
		Assert.Equal(new[] { 4, 0, 0, -1 }, new[] { Save.survs[11], Save.survSumis[11], Save.areaWaits[11], Save.qno });
	}

	[Fact]
	public void NetSaveIdDecodesToThePlayersPasswordAndRejectsMalformedIds()
	{
		Play.NewPlayer();
		string id = Save.GetStrPswd();
		// The id is 20 characters and decodes back to the player's password.
		Assert.Equal(20, id.Length);
		Assert.Equal(Save.PlayerPswd, Save.PswdFromStr(id));
		// An id that is too short, one that is too long, and one with a foreign character at
		// position 12 all decode to null.
		Assert.Null(Save.PswdFromStr("abcdefghi"));
		Assert.Null(Save.PswdFromStr(id + "AAAA"));
		Assert.Null(Save.PswdFromStr(id.Substring(0, 12) + "*" + id.Substring(13)));
	}

	[Fact]
	public void AnUnreadableSaveIsReportedByMailAndTheGameCloses()
	{
		string dir = Play.Seed(new[] { Battle.KOBOLD, 1 });
		// Every file in the save folder whose name starts with bin is overwritten with text, so
		// the next launch cannot read the save.
		foreach (string bin in Directory.GetFiles(dir, "bin*")) {
			File.WriteAllText(bin, "corrupt");
		}
		Play.Start("Camp", dir);
		Assert.Contains("AlertView(Clone)/titleLabel: Load error", Play.Screen);
		// OK on the load-error alert opens a prepared mail and then closes the game.
		Assert.Contains("OpenURL: mailto:support@mail.example?subject=", Play.Taps("AlertViewController.OnPressOKButton"));
		Assert.True(Engine.Quitting);
	}
}
