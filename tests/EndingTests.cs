// Job 28: the ending, from the traveller in the east forest, and what follows it.
using Xunit;

public class EndingTests
{
	// From the forest's arrival the traveller stands three cells down: his message asks whether the
	// journey ends, and yes starts the ending scroll, then the clear-save notice.
	const string ToEnding = "wait 150\ntap 480 300\nwait 30\n" + Game.ToField + "key RightArrow 56\nwait 150\n"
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
}
