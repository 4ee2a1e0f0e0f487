// Jobs 4-8: a new game to the start map, name input, walking, talking, chests and warps.
using System;
using System.IO;
using System.Linq;
using Xunit;

public class FieldTests
{
	// The last screen printed.
	static string Last(string output)
	{
		return output.Substring(output.LastIndexOf("--- screen"));
	}

	// The map name banner of a screen: its letters are drawn one by one on row 230.
	static string Banner(string screen)
	{
		return string.Concat(screen.Split('\n').Where(l => l.Contains(",230 ")).Select(l => l.Substring(l.IndexOf(' ') + 1)));
	}

	// Variable n of the quick save (flags, then variables as LE16).
	static int Var(string save, int n)
	{
		byte[] d = File.ReadAllBytes(Path.Combine(save, "savedata5"));
		return BitConverter.ToInt16(d, 2000 + n * 2);
	}

	[Fact]
	public void NewGameAsksTheDifficultyShowsThePrologueAndReachesTheStartMap()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + "tap 480 440\nwait 30\nshow\ntap 356 420\nwait 100\nshow\nkey A 60\nwait 300\n");
		Assert.Contains("難易度を選択してください。", output);
		Assert.Contains("遠い昔、世界は光に守られていた。", output);
		Assert.Contains("――はじまりの村。", Last(output));
		Assert.Contains("bgm 2", Last(output));   // the village's music, asked for by its first arrival
		Assert.Equal(1, File.ReadAllBytes(Path.Combine(save, "savedata0"))[25]);   // NORMAL
	}

	[Fact]
	public void TheEldersNameEntryRenamesTheHero()
	{
		string output = Game.Run(Game.NewSave(), Game.ToTitle + Game.ToField
			+ "key RightArrow 24\nwait 10\nkey UpArrow 12\nwait 10\nkey RightArrow 2\nwait 10\nkey A\nwait 120\nkey A\nwait 60\nshow\n"
			+ "tap 93 467\nwait 5\ntap 93 467\nwait 5\ntap 93 467\nwait 5\ntap 93 467\nwait 5\n"      // delete アレン
			+ "tap 480 357\nwait 5\ntap 480 357\nwait 5\ntap 480 357\nwait 5\n"                       // や, ゆ, and at once
			+ "tap 317 137\nwait 5\ntap 317 137\nwait 5\ntap 317 137\nwait 5\ntap 317 137\nwait 30\n"  // あ (ゆ kept), い, う
			+ "tap 838 467\nwait 5\ntap 838 467\nwait 10\nshow\ntap 598 360\nwait 120\n");
		Assert.Contains("名前を決めてください", output);
		Assert.Contains("420,46 アレン", output);
		Assert.Contains("この名前でよろしいですか？", output);
		Assert.Contains("長老「ゆうか。よい名じゃ。」", Last(output));
	}

	[Fact]
	public void ThePartyWalksByTapByKeysAndByThePad()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + Game.ToField
			+ "tap 500 140\nwait 90\nkey UpArrow 1\nwait 10\nkey A\nwait 60\nshow\nkey Menu\nwait 30\n"   // tap the villager, talk
			+ "key LeftArrow 40\nwait 20\n");                                                              // keys, up to the wall
		Assert.Contains("村人「やあ、旅の人。", output);
		Assert.Equal(60, Var(save, 294));
		Assert.Equal(300, Var(save, 295));

		// The control type the options store in the system save: 2 is the virtual pad, its centre at
		// 130, 440; a touch right of it walks right.
		string pad = Game.NewSave();
		Game.Run(pad, Game.ToTitle);
		Game.ControlType(pad, 2);
		Game.Run(pad, Game.ToTitleAgain + Game.ToField + "tap 210 440\nwait 5\ntap 210 440\nwait 5\ntap 210 440\nwait 20\n");
		Assert.True(Var(pad, 294) > 300);
		Assert.Equal(420, Var(pad, 295));
	}

	// With the pad shown (control type 2), the pad/tap button at the lower right switches to tapping:
	// a tap above the party, which the pad ignores, then walks it up from y 420 to 300, and a touch of
	// the up key, one frame, which quick-saves the spot, takes it a whole cell on, to 240.
	[Fact]
	public void ThePadTapButtonSwitchesThePadToTapping()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		Game.ControlType(save, 2);
		Game.Run(save, Game.ToTitleAgain + Game.ToField + "tap 210 440\nwait 20\ntap 910 620\nwait 30\n"
			+ "tap 300 200\nwait 120\nkey UpArrow 1\nwait 20\n");
		Assert.Equal(240, Var(save, 295));
	}

	[Fact]
	public void TheVillagerTalksInPagesWithAChoiceTheHistoryListsItAndSoftKey1Skips()
	{
		string output = Game.Run(Game.NewSave(), Game.ToTitle + Game.ToField
			+ "key UpArrow 12\nwait 10\nkey RightArrow 8\nwait 10\nkey A\nwait 120\nshow\nkey A\nwait 120\nshow\nkey A\nwait 60\nshow\n"
			+ "key DownArrow\nwait 10\nkey A\nwait 120\nshow\nkey A\nwait 30\n"
			+ "key A\nwait 120\nkey RightShift\nwait 30\nshow\nkey Y\nwait 30\nkey Menu\nwait 30\n");
		Assert.Contains("ここは はじまりの村だよ。」", output);
		Assert.Contains("村人「東の森へ行くのかい？」", output);
		Assert.Contains(" いいえ", output);
		Assert.Contains("村人「それがいいよ。」", output);
		Assert.Contains("124,188 村人「それがいいよ。」", output);   // the history
		Assert.DoesNotContain("村人", Last(output));
	}

	[Fact]
	public void ChestsGiveAnItemAndGoldAndWarpsLeadToTheForestAndBack()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + Game.ToField
			+ "key DownArrow 12\nwait 10\nkey RightArrow 8\nwait 10\nkey RightArrow 2\nwait 10\nkey A\nwait 120\nshow\nkey A\nwait 30\n"
			+ "key UpArrow 4\nwait 10\nkey RightArrow 8\nwait 10\nkey DownArrow 4\nwait 10\nkey RightArrow 2\nwait 10\nkey A\nwait 120\nshow\nkey A\nwait 30\n"
			+ "key UpArrow 12\nwait 10\nkey RightArrow 36\nwait 60\nshow\nwait 120\nkey LeftArrow 4\nwait 60\nshow\n");
		Assert.Contains("やくそうを手に入れた！", output);
		Assert.Contains("100 GOLDを手に入れた！", output);
		string[] screens = output.Split("--- screen");
		Assert.Contains(screens, s => Banner(s) == "東の森");
		Assert.Equal("はじまりの村", Banner(Last(output)));
		Assert.Equal(400, Var(save, 308));   // 300 gold at the start
	}

	// The wood rod's chest west of the start, the start map's third, opens once: A again finds it
	// opened, also after the warp to the forest and back.
	[Fact]
	public void TheRodsChestOpensOnce()
	{
		string[] screens = Game.Run(Game.NewSave(), Game.ToTitle + Game.ToField
			+ "key LeftArrow 8\nwait 30\nkey A\nwait 120\nshow\nkey A\nwait 60\nkey A\nwait 30\nkey A\nwait 120\nshow\n"
			+ "key RightArrow 60\nwait 150\nkey LeftArrow 10\nwait 150\nkey LeftArrow 60\nwait 30\nkey A\nwait 120\nshow\n").Split("--- screen");
		Assert.Contains("宝箱を開けた。", screens[1]);
		Assert.DoesNotContain("宝箱を開けた。", screens[2]);
		Assert.DoesNotContain("宝箱を開けた。", screens[3]);
	}
}
