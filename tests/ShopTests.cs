// Jobs 20 and 22: the start village's shop and the GSP shop, through their keepers' messages.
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
		Assert.Contains("購入しますか？", screens[2]);
		Assert.Contains("購入しました。", screens[3]);
		Assert.Contains("898,16 ２６０", screens[3]);      // 300 gold less 40
		Assert.Contains("438,287 １", screens[4]);         // one held
		Assert.Contains("道具屋「まいどあり！」", screens[5]);
		Assert.Contains("420,263 ２", screens[6]);         // the herb sells for 2
		Assert.Contains("売却しました。", screens[7]);
		Assert.Contains("898,16 ２６２", screens[7]);
	}
}
