// Jobs 26 and 27: the records with sign-in and achievements, and sharing and links. (Job 30, the
// monster book menu_zukan_init, has no caller in the game's menus, so it has no test.)
using System.IO;
using Xunit;

public class RecordsLinksTests
{
	// The field menu's System icon (8: down, three right), then its third icon, the records.
	const string Records = "key Menu\nwait 30\nkey DownArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n"
		+ "key RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n";

	// An achievement reached in earlier play (gc_save: bit 22, the first skills-used tier) is
	// reported once the records' sign-in button signs in and the achievements button is tapped.
	[Fact]
	public void RecordsSignInAndReportTheAchievementsReached()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		byte[] gc = new byte[16];
		gc[2] = 0x40;
		File.WriteAllBytes(Path.Combine(save, "gc_save"), gc);
		string[] screens = Game.Run(save, Game.ToTitleAgain + Game.ToField + Records + "show\ntap 828 47\nwait 20\nshow\ntap 480 62\nwait 30\n").Split("--- screen");
		Assert.Contains("156,140 歩いた歩数", screens[1]);
		Assert.Contains("156,520 最深到達階", screens[1]);
		Assert.DoesNotContain("ログアウト", screens[1]);
		Assert.Contains("754,35 ログアウト", screens[2]);
		Assert.Contains("achievement: ACH_BOSS_ENEMIES_DROWNED1 100", screens[2]);
		Assert.Equal(1, File.ReadAllBytes(Path.Combine(save, "savedata0"))[50]);
	}

	// An achievements file left empty (a write that failed after creating it) counts as none reached: the game
	// still starts to its title.
	[Fact]
	public void AnEmptyAchievementsFileStillStartsTheGame()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		File.WriteAllBytes(Path.Combine(save, "gc_save"), new byte[0]);
		string output = Game.Run(save, Game.ToTitleAgain + "show\n");
		Assert.DoesNotContain("error:", output);
		Assert.Contains("384,431 ＮＥＷ　ＧＡＭＥ", output);
	}

	// The title's REVIEW (the first tap moves the cursor) and its write button open the store page;
	// the contact button at the top right and the page link at the top left open theirs. With the
	// link option on (the options' 12th row), the menu's share button (up from the icons) tweets
	// where the hero is, for the day's 10 GSP.
	[Fact]
	public void TitleLinksOpenTheirPagesAndTheMenuTweets()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + "tap 800 560\nwait 30\ntap 800 560\nwait 30\nshow\ntap 480 360\nwait 30\ntap 840 25\nwait 30\ntap 94 27\nwait 60\n");
		Assert.Contains("レビューを書く", output);
		Assert.Contains("open url: market://details?id=example.maker.rpg\nopen url: YOUR_APP_ID\nopen url: http://www.facebook.com/", output);
		output = Game.Run(save, Game.ToTitleAgain + "tap 480 560\nwait 30\ntap 480 560\nwait 30\nkey RightArrow\nwait 20\nkey RightArrow\nwait 20\n"
			+ "tap 654 573\nwait 10\ntap 654 573\nwait 10\nshow\nback\nwait 30\n" + Game.ToField + "key Menu\nwait 30\nkey UpArrow\nwait 10\nkey A\nwait 30\nshow\nkey RightArrow\nwait 10\nkey A\nwait 30\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("630,561 ＯＮ\n108,563 ツイッター連携", screens[1]);
		Assert.Contains("589,450 つぶやく", screens[2]);
		Assert.Contains("open url: https://twitter.com/intent/tweet?&text=", screens[2]);
		Assert.Contains(System.Uri.EscapeDataString("はじまりの村"), screens[2]);
		Assert.Equal(10, System.BitConverter.ToInt16(File.ReadAllBytes(Path.Combine(save, "savedata6")), 0));
	}
}
