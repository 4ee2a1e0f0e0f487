// Jobs 17, 18 and 19 in the east forest: the hunter's sub-quest, the weapon upgrade and
// dismantling of the main menu with the weapon fairy, and the weapon check-in (in the north cave)
// and identification.
using System.IO;
using Xunit;

public class QuestWeaponTests
{
	// Start-up on a fresh save, a fixed seed and the voices off, then the game started again up to
	// the start map (the player on cell 5, 7), the steps, and the screens they show.
	static string[] Run(string steps, uint s = 1)
	{
		return Game.Run(Game.Seeded(s), Game.ToTitleAgain + Game.ToField + steps).Split("--- screen");
	}

	// From the start to the forest's arrival (2, 5), then two cells up.
	const string Forest = "key RightArrow 56\nwait 150\nkey UpArrow 8\nwait 20\n";
	// The main menu's quests (the fourth icon) and their sub-quest list (the second button).
	const string SubQuests = "key Menu\nwait 20\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n"
		+ "key RightArrow\nwait 10\nkey A\nwait 30\nshow\n";

	// The hunter west of (2, 3) hands out the goblin sub-quest; the list shows it taken. Spoken to
	// again he calls the goblin (his own group: at this seed the forest's gave a bat), shown as the
	// attack's target (the first key after touch only switches to keys); back to the chart, auto
	// battle wins, and the list shows the quest done.
	[Fact]
	public void TheHuntersGoblinQuestIsTakenAndDone()
	{
		string[] screens = Run(Forest + "key LeftArrow 4\nwait 20\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 30\n"
			+ SubQuests + "key Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 30\n"
			+ "key A\nwait 60\nkey A\nwait 60\nkey A\nwait 100\ntap 480 320\nwait 300\ntap 480 320\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nshow\n"
			+ "back\nwait 30\nback\nwait 30\ntap 880 174\nwait 300\ntap 480 320\nwait 90\nshow\nkey A\nwait 30\n" + SubQuests);
		Assert.Contains("384,148 サブクエスト０１", screens[1]);
		Assert.Contains("408,193 ゴブリン退治", screens[1]);
		Assert.Contains("■依頼主：狩人", screens[1]);
		Assert.DoesNotContain("解決済み", screens[1]);
		Assert.Contains("689,537 ゴブリン", screens[2]);
		Assert.Contains("狩人「見事だ！", screens[3]);
		Assert.Contains("112,143 解決済み", screens[4]);
	}

	// The rod from the chest west of the start; the fairy east of (2, 3) gives three upgrade stones
	// and opens her workshop: dismantling (the third icon), the hero, the rod and yes. Then the main
	// menu's upgrade (the third icon): the hero, the sword, its ATK row, one stone and yes.
	[Fact]
	public void TheFairyDismantlesTheRodAndAStoneUpgradesTheSword()
	{
		string[] screens = Run("key LeftArrow 8\nwait 30\nkey A\nwait 120\nkey A\nwait 60\nkey A\nwait 30\nkey RightArrow 8\n" + Forest
			+ "key RightArrow 4\nwait 20\nkey A\nwait 60\nkey A\nwait 60\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n"
			+ "key A\nwait 30\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 30\nkey Menu\nwait 20\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\n"
			+ "key A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\n");
		Assert.Contains("139,12 武器分解", screens[1]);
		Assert.Contains("408,227 ウッドロッド", screens[1]);
		Assert.Contains("を分解しますか？", screens[1]);
		Assert.Contains("分解しました。", screens[2]);
		Assert.DoesNotContain("ウッドロッド", screens[2]);
		Assert.Contains("強化しますか？", screens[3]);
		Assert.Contains("220,550 ＡＴＫ８", screens[3]);
		Assert.Contains("強化しました。", screens[4]);
		Assert.Contains("220,550 ＡＴＫ８＋２", screens[4]);
		Assert.Contains("438,287 ２", screens[4]);   // stones left
	}

	// The fairy east of (2, 3) gives three upgrade stones; the main menu's upgrade spends all three
	// (right to the most) on the sword, +5. Spoken to again with none left she gives three more,
	// and her workshop dismantles the upgraded sword for stones worth its points.
	[Fact]
	public void TheFairyDismantlesTheUpgradedSwordForStones()
	{
		const string Talk = "key A\nwait 60\nkey A\nwait 60\n";
		string[] screens = Run(Forest + "key RightArrow 4\nwait 20\n" + Talk + "key Menu\nwait 20\nkey Menu\nwait 20\n"
			+ "key RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\n"
			+ "key RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 20\n" + Talk
			+ "key RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\n");
		Assert.Contains("220,550 ＡＴＫ８＋５", screens[1]);
		Assert.Contains("396,227 ブロードソード", screens[2]);
		Assert.Contains("を分解しますか？", screens[2]);
		Assert.Contains("分解しました。", screens[3]);
		Assert.Contains("強化石４×１　強化石２×１　強化石×２", screens[3]);
	}

	// The rod from the north cave's chest (6, 2), a weapon found on a map from 34 on, is listed by the
	// keeper beside it (6, 4) and checked in (yes); out of the cave, the east forest's keeper west of
	// (2, 7) gives it back (his second choice), and the items' weapons tab holds it again.
	[Fact]
	public void TheRodFoundInTheCaveIsCheckedInAndTakenBack()
	{
		string[] screens = Run(Game.ToCave + "key UpArrow 8\nwait 10\nkey RightArrow 12\nwait 10\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 30\n"
			+ "key DownArrow 8\nwait 10\nkey RightArrow 4\nwait 10\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\nkey A\nwait 30\n"
			+ "key LeftArrow 30\nwait 200\nkey RightArrow 40\nwait 10\nkey DownArrow 40\nwait 200\nkey DownArrow 8\nwait 20\nkey LeftArrow 4\nwait 20\n"
			+ "key A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\nkey DownArrow\nwait 10\nkey A\nwait 120\nshow\nkey A\nwait 60\n"
			+ "key Menu\nwait 20\nkey A\nwait 30\nkey RightArrow\nwait 10\nkey DownArrow\nwait 10\nshow\n");
		Assert.Contains("124,12 武器預かり", screens[1]);
		Assert.Contains("108,233 ウッドロッド", screens[1]);
		Assert.Contains("選択した武器を預けますか？", screens[2]);
		Assert.Contains("選択した武器を預けました。", screens[3]);
		Assert.Contains("預かった武器を返すよ。", screens[4]);
		Assert.Contains("108,233 ウッドロッド", screens[5]);
	}

	// The weapon keeper west of (2, 7): his first choice opens the check-in, his third the
	// identification with the gold; soft key 1 leaves each. The lists are empty: only weapons found
	// on maps from 34 on may be checked in (there), and nothing marks a weapon unidentified.
	[Fact]
	public void TheKeeperOpensTheCheckInAndTheIdentification()
	{
		const string Talk = "key A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\n";
		string[] screens = Run("key RightArrow 56\nwait 150\nkey DownArrow 8\nwait 20\nkey LeftArrow 4\nwait 20\n" + Talk + "key A\nwait 60\nshow\n"
			+ "key Menu\nwait 30\nshow\n" + Talk + "key DownArrow\nwait 10\nkey DownArrow\nwait 10\nkey A\nwait 60\nshow\nkey Menu\nwait 30\nshow\n");
		Assert.Contains("124,12 武器預かり", screens[1]);
		Assert.DoesNotContain("武器預かり", screens[2]);
		Assert.Contains("154,12 鑑定所", screens[3]);
		Assert.Contains("870,15 ３００", screens[3]);   // gold
		Assert.DoesNotContain("鑑定所", screens[4]);
	}
}
