// Job 28: the ending, from the traveller in the east forest, and what follows it.
using Xunit;

public class EndingTests
{
	// From the forest's arrival the traveller stands three cells down: his message asks whether the
	// journey ends, and yes starts the ending scroll, then the clear-save notice.
	const string ToEnding = Game.ToTitleAgain + Game.ToField + "key RightArrow 56\nwait 150\n"
		+ "key DownArrow 8\nwait 20\nkey A\nwait 120\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 250\nshow\nwait 800\nshow\n";

	[Fact]
	public void TheTravellerEndsTheJourneyWithTheEndingAndTheClearSaveNotice()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		string[] screens = Game.Run(save, ToEnding).Split("--- screen");
		Assert.Contains("若者の旅はここで終わり、", screens[1]);
		Assert.Contains("クリアデータを作成すると", screens[2]);
	}

	// After the notice a tap opens the save list: the clear save (marked ◆) keeps the party on the hill
	// (map 29) the ending leads to. Loaded from the title, the hill's west warp leads to the village.
	[Fact]
	public void TheClearSaveIsLoadedOnTheHillWhoseWarpLeadsToTheVillage()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		string[] screens = Game.Run(save, ToEnding + "tap 480 320\nwait 60\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 60\nshow\n").Split("--- screen");
		Assert.Contains("380,170 ◆", screens[3]);
		Assert.Contains("420,203 旅立ちの丘", screens[3]);
		Assert.Contains("データ．１にセーブしました", screens[3]);
		string output = Game.Run(save, Game.ToTitleAgain + "tap 800 440\nwait 10\ntap 800 440\nwait 30\nkey A\nwait 20\nkey A\nwait 30\nkey A\nwait 300\n"
			+ "key UpArrow 28\nwait 20\nkey LeftArrow 70\nwait 30\nshow\n");
		Assert.Contains("はじまりの村", output);
	}
}
