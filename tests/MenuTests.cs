// Jobs 12-16: the field's main menu (soft key 1, Menu, or its button). Its icons are blank art; a
// tap opens one, and the arrow keys move over its 5x2 grid (items, skills, upgrade, quests, help /
// equipment, status, strategy, system, GSP shop) and A opens one.
using System.IO;
using Xunit;

public class MenuTests
{
	// Start-up on a fresh save with a fixed seed (savedata0, bytes 110-125) and the voices off, then the game started
	// again up to the start map (the player on cell 5, 7).
	static string Field(string steps, uint s = 1, string save = null)
	{
		return Game.Run(save ?? Game.Seeded(s), Game.ToTitleAgain + Game.ToField + steps);
	}

	// A tap on the field's menu button (at the right edge) opens the menu: the money and time box
	// (GSP, play time, gold) and the party panel below the grid. A tap on the first icon opens the
	// items, which hide the box; soft key 1 closes them and the box is back, also when the menu is
	// closed and opened again. The button's tap walks the party nowhere: the quick save holds its cell.
	[Fact]
	public void TheMenuButtonOpensTheMenuWhoseBoxesStayAfterASubMenu()
	{
		string save = Game.Seeded();
		string[] screens = Field("tap 900 350\nwait 20\nshow\ntap 140 170\nwait 30\nshow\nkey Menu\nwait 20\nshow\n"
			+ "key Menu\nwait 30\nkey Menu\nwait 20\nshow\n", save: save).Split("--- screen");
		foreach (int i in new[] { 1, 3, 4 }) {
			Assert.Contains("145,496 ３００", screens[i]);
			Assert.Contains("444,543 アレン", screens[i]);
		}
		Assert.DoesNotContain("３００", screens[2]);
		Assert.Contains("444,543 アレン", screens[2]);
		Assert.Equal(new[] { 17, 300, 420 }, Game.Place(save, 5));
	}

	// Under タッチＢ (the options' second control type, savedata0 byte 28 = 1) the button's tap opens the menu
	// too, the party left on its cell: a slot saved from the menu (System, save, slot 1) and the quick save hold it.
	[Fact]
	public void TheMenuButtonOpensTheMenuUnderTouchBAndLeavesThePartyOnItsCell()
	{
		string save = Game.Seeded();
		Game.ControlType(save, 1);
		string[] screens = Field("tap 900 350\nwait 20\nshow\nkey DownArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\n"
			+ "key RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nshow\n", save: save).Split("--- screen");
		Assert.Contains("145,496 ３００", screens[1]);
		Assert.Contains("データ．１にセーブしました", screens[2]);
		Assert.Equal(new[] { 17, 300, 420 }, Game.Place(save, 2));
		Assert.Equal(new[] { 17, 300, 420 }, Game.Place(save, 5));
	}

	// Equipment (the second row's first icon) asks for the member first, then opens for the hero. The
	// member's button at the upper right asks to equip automatically: no leaves the rod from the chest
	// west of the start in the bag, yes puts it in the hero's second slot.
	[Fact]
	public void TheAutoEquipQuestionLeavesTheRodOnNoAndEquipsItOnYes()
	{
		string[] screens = Field("key LeftArrow 8\nwait 30\nkey A\nwait 120\nkey A\nwait 60\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey DownArrow\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 30\ntap 826 58\nwait 30\nshow\n"
			+ "tap 330 360\nwait 30\nshow\ntap 826 58\nwait 30\ntap 640 360\nwait 10\ntap 640 360\nwait 30\nshow\n").Split("--- screen");
		Assert.Contains("210,106 装備を変えるキャラを選んでください。", screens[1]);
		Assert.Contains("336,245 自動で装備を行いますか？", screens[2]);
		Assert.Contains("598,352 はい", screens[2]);
		Assert.DoesNotContain("自動で装備を行いますか？", screens[3]);
		Assert.Contains("534,257 未装備", screens[3]);
		Assert.Contains("自動で装備を行いました。", screens[4]);
		Assert.Contains("534,233 ウッドロッド", screens[4]);
	}

	// At seed 76 the first goblin of the east forest hurts the hero (38 of 60 HP, no level-up)
	// and drops a potion; auto battle wins it. The menu's items use the potion on the hero.
	[Fact]
	public void APotionFromABattleHealsTheHurtHero()
	{
		string[] screens = Field("key RightArrow 56\nkey RightArrow 40\nwait 296\ntap 480 320\nwait 30\ntap 880 174\nwait 300\n"
			+ "tap 480 320\nwait 30\nshow\ntap 480 320\nwait 60\n"
			+ "key Menu\nwait 20\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 60\nshow\n", 76).Split("--- screen");
		Assert.Contains("448,316 ポーション", screens[1]);
		Assert.Contains("誰に使用しますか？", screens[2]);
		Assert.Contains("488,242 ３８/", screens[2]);
		Assert.Contains("488,242 ６０/", screens[3]);
		Assert.Contains("ポーションを使い切りました", screens[3]);
	}

	// The rod from the chest west of the start, marked in the weapons tab, then the discard button
	// below the list and yes.
	[Fact]
	public void TheRodIsDiscardedFromTheWeaponsTab()
	{
		string[] screens = Field("key LeftArrow 8\nwait 30\nkey A\nwait 120\nkey A\nwait 60\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey A\nwait 30\nkey RightArrow\nwait 10\nkey DownArrow\nwait 10\nshow\n"
			+ "key A\nwait 10\nkey DownArrow\nwait 10\nkey A\nwait 10\nshow\nkey RightArrow\nwait 10\nkey A\nwait 10\nshow\nkey A\nwait 10\n").Split("--- screen");
		Assert.Contains("108,233 ウッドロッド", screens[1]);
		Assert.Contains("選択した武器を捨てますか？", screens[2]);
		Assert.Contains("武器を捨てました。", screens[3]);
		Assert.DoesNotContain("ウッドロッド", screens[4]);
	}

	// At seed 13 the rod from the chest west of the start carries Heal; equipped in the hero's
	// second slot (Equipment), it adds Heal to the hero's skills. The goblin of the east forest
	// hurts the hero (39 of 60 HP); the skills menu casts Heal on the hero for 4 SP.
	[Fact]
	public void TheRodsHealIsCastOnTheHurtHeroFromTheSkillsMenu()
	{
		string[] screens = Field("key LeftArrow 8\nwait 30\nkey A\nwait 120\nkey A\nwait 60\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey DownArrow\nwait 10\nkey A\nwait 20\nkey A\nwait 30\nkey RightArrow\nwait 20\nkey A\nwait 30\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 30\nkey RightArrow 8\nkey RightArrow 56\nkey RightArrow 48\nwait 296\n"
			+ "tap 480 320\nwait 30\ntap 880 174\nwait 300\ntap 480 320\nwait 60\n"
			+ "key Menu\nwait 20\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 60\nshow\n", 13).Split("--- screen");
		Assert.Contains("108,242 スラッシュ", screens[1]);
		Assert.Contains("534,242 ヒール", screens[1]);
		Assert.Contains("誰に使用しますか？", screens[2]);
		Assert.Contains("488,242 ３９/", screens[2]);
		Assert.Contains("488,280 １２/", screens[2]);   // SP
		Assert.Contains("488,242 ６０/", screens[3]);
		Assert.Contains("504,280 ８/", screens[3]);
	}

	// Status (the grid's second row, second icon): the member choice, the hero, then A for its
	// skills view and soft key 1 back to the status.
	[Fact]
	public void TheStatusShowsTheHeroAndItsSkillsView()
	{
		string[] screens = Field("key Menu\nwait 20\nkey DownArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\n"
			+ "key A\nwait 30\nshow\nkey Menu\nwait 30\nshow\n").Split("--- screen");
		Assert.Contains("180,106 ステータスを見るキャラを選んでください。", screens[1]);
		Assert.Contains("125,239 アレン", screens[1]);
		Assert.Contains("235,124 アレン", screens[2]);
		Assert.Contains("241,224 ６０", screens[2]);   // HP
		Assert.Contains("スキル確認", screens[2]);
		Assert.Contains("108,242 スラッシュ", screens[3]);
		Assert.Contains("消費ＳＰ", screens[3]);
		Assert.Contains("スキル確認", screens[4]);
	}

	// Strategy (the second row's third icon): formation moves the hero to the back row, tactics
	// gives the hero another one. Walking after the menu closes quick-saves them: the hero's row
	// (variable 538 + member) and tactic (1013 + member).
	[Fact]
	public void TheStrategyMenuChangesTheHerosRowAndTactic()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		const string Strategy = "key Menu\nwait 20\nkey DownArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n";
		string[] screens = Game.Run(save, Game.ToTitleAgain + Game.ToField + Strategy
			+ "key A\nwait 30\nkey A\nwait 30\nshow\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\nkey Menu\nwait 20\n"
			+ "key RightArrow\nwait 10\nkey A\nwait 30\nkey DownArrow\nwait 10\nshow\nkey A\nwait 30\nkey DownArrow\nwait 10\nkey A\nwait 30\nshow\n"
			+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey Menu\nwait 30\nkey DownArrow 8\nwait 30\n").Split("--- screen");
		Assert.Contains("移動させたい場所を選んでください", screens[1]);
		Assert.Contains("移動させたいキャラを選んでください", screens[2]);
		Assert.Contains("45,311 殴りに専念しろ！", screens[3]);
		Assert.Contains("45,311 体力に気をつけろ！", screens[4]);
		byte[] d = File.ReadAllBytes(Path.Combine(save, "savedata5"));
		Assert.Equal(1, System.BitConverter.ToInt16(d, 2000 + 538 * 2));
		Assert.Equal(3, System.BitConverter.ToInt16(d, 2000 + 1013 * 2));
	}

	// While the menu is open the field's auto-battle and cursor buttons are hidden and take no touch keys, so
	// the menu's screens take taps there. Opened by the Menu key: the equipment's 全員 asks its question, and
	// the options take taps on their first two rows (the text speed set fast, the difficulty picked). Opened by
	// its button: the help's メニュー and バトル topics open, and so does the GSP shop lottery's help row.
	[Fact]
	public void TheMenusScreensTakeTapsWhereTheFieldsButtonsSit()
	{
		static string Twice(int x, int y) => "tap " + x + " " + y + "\nwait 10\ntap " + x + " " + y + "\nwait 30\n";
		static string Right(int n) => string.Concat(System.Linq.Enumerable.Repeat("key RightArrow\nwait 10\n", n));
		string[] screens = Field("key Menu\nwait 20\nkey DownArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\ntap 920 58\nwait 30\nshow\n"
			+ "tap 330 360\nwait 30\nkey Menu\nwait 30\nkey Menu\nwait 30\n" + Right(3) + "key A\nwait 30\n" + Right(3) + "key A\nwait 30\n"
			+ "tap 654 273\nwait 10\ntap 654 373\nwait 10\nshow\nkey Menu\nwait 30\nkey Menu\nwait 30\nkey Menu\nwait 30\n"
			+ "tap 900 350\nwait 20\n" + Right(4) + "key A\nwait 30\n" + Twice(250, 350) + "show\nback\nwait 20\n" + Twice(710, 350) + "show\n"
			+ "back\nwait 20\nback\nwait 20\nkey DownArrow\nwait 10\nkey A\nwait 30\ntap 480 460\nwait 30\n" + Twice(480, 286) + Twice(480, 420)).Split("--- screen");
		Assert.Contains("全員の装備を自動で行いますか？", screens[1]);
		Assert.Contains("630,261 速い", screens[2]);
		Assert.Contains("ゲームの難易度を変えます。", screens[2]);
		Assert.Contains("590,12 メニュー", screens[3]);
		Assert.Contains("605,12 バトル", screens[4]);
		Assert.Contains("妖精の卵で挑戦", screens[5]);
	}
}
