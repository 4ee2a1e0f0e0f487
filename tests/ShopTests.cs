// Jobs 20, 21 and 22: the start village's shop (with its exchange), arena and GSP shop, through their keepers' messages.
using System.IO;
using Xunit;

public class ShopTests
{
	// The shopkeeper at (2, 2): up to row 3, left to column 2, and a talk facing up; the choice follows.
	const string ToShop = "key UpArrow 16\nwait 10\nkey LeftArrow 12\nwait 10\nkey UpArrow 1\nwait 10\nkey A\nwait 120\nkey A\nwait 60\n";
	const string Talk = "key A\nwait 120\nkey A\nwait 60\n";

	// A herb bought (the first row, one of it, yes), the shop left, then sold back at a twentieth.
	[Fact]
	public void AHerbIsBoughtAndSoldBack()
	{
		string output = Game.Run(Game.NewSave(), Game.ToTitle + Game.ToField + ToShop
			+ "key A\nwait 60\nshow\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey LeftArrow\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 30\nshow\nback\nwait 60\nshow\nkey A\nwait 30\n"
			+ Talk + "key DownArrow\nwait 10\nkey A\nwait 60\nshow\nkey A\nwait 30\nkey A\nwait 30\nkey LeftArrow\nwait 10\nkey A\nwait 30\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("108,233 やくそう", screens[1]);   // the list: herb 40, potion 200
		Assert.Contains("401,263 ４０", screens[1]);
		Assert.Contains("808,263 ２００", screens[1]);
		Assert.Contains("898,16 ３００", screens[1]);      // the gold, its digits drawn 2 px apart
		Assert.Contains("よろしいですか？", screens[2]);
		Assert.Contains("購入しました。", screens[3]);
		Assert.Contains("898,16 ２６０", screens[3]);      // 300 gold less 40
		Assert.Contains("438,287 １", screens[4]);         // one held
		Assert.Contains("道具屋「まいどあり！」", screens[5]);
		Assert.Contains("420,263 ２", screens[6]);         // the herb sells for 2
		Assert.Contains("売却しました。", screens[7]);
		Assert.Contains("898,16 ２６２", screens[7]);
	}

	// The fairy at (4, 2), then her shop's first notice closed (OK), and an entry of the shop's top
	// list tapped twice (0 items, 1 the lottery, 2 points, 3 restoring them).
	const string ToGsp = Game.ToTitleAgain + Game.ToField
		+ "key UpArrow 16\nwait 10\nkey LeftArrow 4\nwait 10\nkey UpArrow 1\nwait 10\nkey A\nwait 120\nkey A\nwait 60\ntap 480 460\nwait 30\n";
	static string Entry(int i) => "tap 480 " + (170 + 116 * i) + "\nwait 10\ntap 480 " + (170 + 116 * i) + "\nwait 30\n";

	// A fairy egg for 100 of 300 points: past the notice that a save follows shopping (the key after
	// the taps is taken by the cursor), the egg's row, one, yes; the shop then ends with the egg held.
	[Fact]
	public void AFairyEggIsBoughtForGsp()
	{
		string output = Game.Run(Game.WithPoints(300), ToGsp + Entry(0) + "show\nkey A\nwait 30\nkey A\nwait 30\nshow\n"
			+ "key A\nwait 30\nkey A\nwait 30\nkey LeftArrow\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 30\nback\nwait 30\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("データのセーブが必要となります", screens[1]);
		Assert.Contains("108,233 妖精の卵", screens[2]);   // egg 100, ten potions 50
		Assert.Contains("382,263 １００", screens[2]);
		Assert.Contains("10個セット", screens[2]);
		Assert.Contains("購入しました。", screens[3]);
		Assert.Contains("買い物終了", screens[4]);
		Assert.Contains("770,571 １個", screens[4]);       // one egg
		Assert.Contains("762,603 ２００ＧＳＰ", screens[4]);
	}

	// Points bought (entry 2) and restored (entry 3): each asks first (yes), saves to the first slot
	// (the key after the taps is taken by the cursor; then the slot, yes), and asks the store, which
	// answers unpaid: the balance stays as it was.
	static string YesAndSave(int y) => "tap 480 " + y + "\nwait 10\ntap 480 " + y + "\nwait 60\nshow\n"
		+ "key A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\nshow\ntap 480 320\nwait 180\nshow\n";

	[Fact]
	public void PointsBoughtAndRestoredFromTheStoreStayUnpaid()
	{
		string save = Game.WithPoints(300);
		string output = Game.Run(save, ToGsp + Entry(2) + "show\n" + YesAndSave(420) + Entry(3) + "show\n" + YesAndSave(360));
		string[] screens = output.Split("--- screen");
		Assert.Contains("セーブ完了後に通信を行います。", screens[1]);
		Assert.Contains("セーブをする", screens[2]);
		Assert.Contains("データ．１にセーブしました", screens[3]);
		Assert.Contains("762,603 ３００ＧＳＰ", screens[4]);
		Assert.Contains("ポイント情報の確認をするには", screens[5]);
		Assert.Contains("データ．１にセーブしました", screens[7]);
		Assert.Contains("762,603 ３００ＧＳＰ", screens[8]);
		Assert.Equal(300, System.BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(save, "savedata6")), 0));
	}

	// The lottery from the field menu's GSP shop (the last icon): an egg bought for 100 points and
	// kept (yes to the save, the first slot), then the lottery's draw for an egg, which saves first
	// too, and the draw itself (the key after the taps is taken by the cursor): a weapon for the egg.
	[Fact]
	public void TheLotteryTakesAnEggForAWeapon()
	{
		const string Menu = Game.ToTitleAgain + Game.ToField + "key Menu\nwait 20\nkey DownArrow\nwait 10\n"
			+ "key RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\ntap 480 460\nwait 30\n";
		const string SaveToSlot1 = "key A\nwait 60\nkey A\nwait 60\nshow\ntap 480 320\nwait 120\n";
		string egg = Entry(0) + "key A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\nkey LeftArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\n"
			+ "back\nwait 30\nkey A\nwait 30\nkey UpArrow\nwait 10\nkey A\nwait 60\n" + SaveToSlot1 + "show\n";
		string output = Game.Run(Game.WithPoints(300), Menu + egg + Entry(1) + "show\nkey A\nwait 30\nkey A\nwait 60\n" + SaveToSlot1
			+ "key A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 60\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("データ．１にセーブしました", screens[1]);
		Assert.Contains("770,571 １個", screens[2]);   // the egg
		Assert.Contains("妖精の卵で挑戦する", screens[3]);
		Assert.Contains("データ．１にセーブしました", screens[4]);
		Assert.Contains("妖精の卵を消費して挑戦しますか？", screens[5]);
		Assert.Contains("妖精の夜会中", screens[6]);
		Assert.Contains("ブロードソード＋１を手に入れました！", screens[6]);
		Assert.Contains("770,571 ０個", screens[6]);
	}

	// The lottery from the village fairy's shop (a message's GSP shop): its help page and the prize list's
	// spear tab, then the draw for GSP, which saves first too (the key after the taps is taken by the
	// cursor): one spear for 200 points, the next draw left, and eleven for 2000.
	[Fact]
	public void TheVillageFairysLotteryDrawsForGsp()
	{
		static string Twice(int x, int y) => "tap " + x + " " + y + "\nwait 10\ntap " + x + " " + y + "\nwait 30\n";
		const string SaveToSlot1 = "key A\nwait 60\nkey A\nwait 60\nkey A\nwait 60\nshow\ntap 480 320\nwait 120\n";
		string save = Game.WithPoints(3000);
		string output = Game.Run(save, ToGsp + Entry(1) + Twice(480, 420) + "show\nback\nwait 30\n" + Twice(480, 510) + Twice(84, 347) + "show\nback\nwait 30\n"
			+ Twice(480, 330) + SaveToSlot1 + Twice(480, 300) + "key A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 60\nshow\nkey A\nwait 30\nback\nwait 30\n"
			+ Twice(480, 300) + "key RightArrow\nwait 10\nkey A\nwait 30\nshow\n" + string.Concat(System.Linq.Enumerable.Repeat("key A\nwait 30\n", 11)) + "show\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("ＧＳＰで挑戦", screens[1]);
		Assert.Contains("剣・槍・斧・杖から選んで挑戦できます。", screens[1]);
		Assert.Contains("出現する武器", screens[2]);
		Assert.Contains("アイアンスピア", screens[2]);
		Assert.Contains("データ．１にセーブしました", screens[3]);
		Assert.Contains("２００ＧＳＰを消費して１回挑戦しますか？", screens[4]);
		Assert.Contains("アイアンスピア＋", screens[5]);
		Assert.Contains("758,603 ２８００ＧＳＰ", screens[5]);
		Assert.Contains("２０００ＧＳＰを消費して１１回挑戦しますか？", screens[6]);
		Assert.Contains("アイアンスピア＋", screens[7]);
		Assert.Contains("762,603 ８００ＧＳＰ", screens[7]);
		Assert.Equal(800, System.BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(save, "savedata6")), 0));
	}

	// The boy at (8, 2) gives 50 coins; the shopkeeper's third choice opens the exchange: a herb (10 coins)
	// and a potion (30) taken (the row, one, yes), the escape wing (30) refused for the 10 left, and the
	// shop left.
	[Fact]
	public void CoinsFromTheBoyAreExchangedForPrizes()
	{
		const string Boy = "key UpArrow 16\nwait 10\nkey RightArrow 12\nwait 10\nkey UpArrow 1\nwait 10\nkey A\nwait 120\nkey A\nwait 60\nshow\nkey A 1\nwait 30\n";
		const string Take = "key A\nwait 30\nkey A\nwait 30\nkey LeftArrow\nwait 10\nkey A\nwait 30\n";
		string output = Game.Run(Game.NewSave(), Game.ToTitle + Game.ToField + Boy + "key LeftArrow 24\nwait 10\nkey UpArrow 1\nwait 10\n" + Talk
			+ "key DownArrow\nwait 10\nkey DownArrow\nwait 10\nkey A\nwait 60\nshow\n" + Take + "key A\nwait 30\nkey RightArrow\nwait 10\n" + Take
			+ "show\nkey A\nwait 30\nkey DownArrow\nwait 10\nkey A\nwait 30\nshow\nback\nwait 60\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("コインを５０枚もらった！", screens[1]);
		Assert.Contains("108,233 やくそう", screens[2]);   // herb 10, potion 30, … the fairy egg 100
		Assert.Contains("401,263 １０", screens[2]);
		Assert.Contains("784,577 ５０枚", screens[2]);
		Assert.Contains("交換しました。", screens[3]);
		Assert.Contains("438,287 １", screens[3]);         // a herb held
		Assert.Contains("864,287 １", screens[3]);         // and a potion
		Assert.Contains("784,577 １０枚", screens[3]);
		Assert.Contains("ダンジョンから脱出する。", screens[4]);
		Assert.DoesNotContain("交換しますか？", screens[4]);
		Assert.Contains("784,577 １０枚", screens[4]);
		Assert.Contains("道具屋「まいどあり！」", screens[5]);
	}

	// The arena's clerk at (6, 2): left at the cup list (the message goes on to the farewell), then
	// the bronze cup's normal rank for 50 gold and its four battles fought by auto battle (the chart
	// closed, the auto button, the results closed: at this seed the second and third drop an item,
	// which takes one more tap), and the winner's potion.
	[Fact]
	public void TheArenasBronzeCupIsWonForAPotion()
	{
		const string Clerk = "key UpArrow 1\nwait 10\nkey A\nwait 120\nkey A\nwait 60\n";
		static string Round(int taps) => "key A\nwait 150\ntap 480 320\nwait 30\ntap 880 174\nwait 400\n"
			+ string.Concat(System.Linq.Enumerable.Repeat("tap 480 320\nwait 60\n", taps)) + "show\n";
		string output = Game.Run(Game.Seeded(), Game.ToTitleAgain + Game.ToField + "key UpArrow 16\nwait 10\nkey RightArrow 4\nwait 10\n"
			+ Clerk + "show\nback\nwait 90\nshow\nkey A\nwait 30\n" + Clerk + "key A\nwait 30\nshow\nkey A\nwait 30\nkey LeftArrow\nwait 10\nkey A\nwait 60\nshow\n"
			+ Round(1) + Round(2) + Round(2) + Round(1) + "key A\nwait 60\nshow\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("ランクを選んでね！", screens[1]);
		Assert.Contains("921,0 ３００", screens[1]);          // 300 gold
		Assert.Contains("受付「またいつでもどうぞ。」", screens[2]);
		Assert.Contains("－ ブロンズ ＣＵＰ －", screens[3]);
		Assert.Contains("207,516 ５０Ｇ", screens[3]);         // the normal rank's fee
		Assert.Contains("受付「では１回戦、始め！」", screens[4]);
		Assert.Contains("受付「２回戦、始め！」", screens[5]);
		Assert.Contains("受付「最終戦、始め！」", screens[7]);
		Assert.Contains("受付「優勝おめでとう！」", screens[8]);
		Assert.Contains("景品のポーションを手に入れた！", screens[9]);
	}
}
