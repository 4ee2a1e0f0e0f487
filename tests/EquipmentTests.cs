// Job 14 with 15 and 20: armour. The north cave's armourer sells the two armours; the equipment screen
// (the main menu's second row, first icon) puts them on in the armour slot (the fifth, two rows down),
// swaps them and takes them off, and the status shows the armour's defence.
using Xunit;

public class EquipmentTests
{
	// Start-up on a fresh save, a fixed seed and the voices off, then the game started again up to
	// the start map (the player on cell 5, 7), the steps, and the screens they show.
	static string[] Run(string steps)
	{
		return Game.Run(Game.Seeded(), Game.ToTitleAgain + Game.ToField + steps).Split("--- screen");
	}

	const string Buy = "key A\nwait 30\nkey A\nwait 30\nkey LeftArrow\nwait 10\nkey A\nwait 30\n";
	const string ToArmour = "key A\nwait 30\nkey A\nwait 30\nkey DownArrow\nwait 10\nkey DownArrow\nwait 10\nkey A\nwait 30\n";

	// The armourer east of (5, 6): the leather armour (DEF 4) and the chain mail (DEF 9) bought with
	// 170 of 300 gold. The hero (DEF 8) puts on the leather armour (12), swaps it for the chain mail
	// (17), which the status shows, and takes it off (8).
	[Fact]
	public void ArmourIsBoughtWornSwappedAndTakenOff()
	{
		string[] screens = Run(Game.ToCave + "key DownArrow 8\nwait 10\nkey RightArrow 20\nwait 10\nkey A\nwait 120\nkey A\nwait 60\nshow\n"
			+ Buy + "key A\nwait 30\nkey RightArrow\nwait 10\n" + Buy + "show\nkey A\nwait 30\nback\nwait 60\nkey A\nwait 30\n"
			+ "key Menu\nwait 20\nkey DownArrow\nwait 10\n" + ToArmour + "key A\nwait 30\nshow\n"
			+ "key A\nwait 30\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\n"
			+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nshow\n"
			+ "key Menu\nwait 20\nkey Menu\nwait 20\nkey LeftArrow\nwait 10\n" + ToArmour + "key A\nwait 30\nshow\n");
		Assert.Contains("108,233 かわのよろい", screens[1]);
		Assert.Contains("401,263 ５０", screens[1]);
		Assert.Contains("625,262 ９", screens[1]);       // the chain mail's defence
		Assert.Contains("購入しました。", screens[2]);
		Assert.Contains("898,16 １３０", screens[2]);
		Assert.Contains("108,431 かわのよろい", screens[3]);
		Assert.Contains("818,605 １２", screens[3]);      // DEF
		Assert.Contains("108,431 くさりかたびら", screens[4]);
		Assert.Contains("818,605 １７", screens[4]);
		Assert.Contains("54,534 くさりかたびら", screens[5]);   // the status
		Assert.Contains("231,572 １７", screens[5]);
		Assert.Contains("108,457 未装備", screens[6]);
		Assert.Contains("834,605 ８", screens[6]);
	}
}
