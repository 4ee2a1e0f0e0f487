// Job 9: the world map (map 0). The east forest's south-west corner leads to it; on it the start village's gate
// is the north-west corner of the land and the forest's the east edge, and two chests beside the arrival
// hold the escape wing and the town wing. A strip of sea crosses the land's south, the ship at its east end
// below the chest of the escape wing, the airship on the land south of it. The field draws no text, so a
// map is told by its music (the village 2, the forest 3, the world map 0).
using Xunit;

public class WorldMapTests
{
	static string Field(string steps)
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		return Game.Run(save, Game.ToTitleAgain + Game.ToField + steps);
	}

	// The chest to the west (the escape wing), then the one to the north (the town wing).
	const string Chests = "key A\nwait 60\nkey A\nwait 60\nkey A\nwait 30\nkey UpArrow 8\nwait 30\nkey A\nwait 60\nkey A\nwait 60\nkey A\nwait 30\n";
	// The escape wing (Items, the first item, on the hero) in the east forest: a message's \G(G=3) hands over to
	// the world map phase, whose escape leads back to the village's east edge (map_escape_tbl).
	[Fact]
	public void TheEscapeWingLeadsOutOfTheForestToTheVillage()
	{
		string[] screens = Field(Game.ToWorld + Chests + "key RightArrow 20\nwait 200\nshow\nkey Menu\nwait 20\nkey A\nwait 30\nkey A\nwait 30\nshow\n"
			+ "key A\nwait 300\nshow\n").Split("--- screen");
		Assert.EndsWith("bgm 3", screens[1].Trim());   // back in the forest
		Assert.Contains("誰に使用しますか？", screens[2]);
		Assert.Contains("だっしゅつのつばさ", screens[2]);
		Assert.Contains("bgm 2", screens[3]);   // the village
	}

	// The escape wing in the north cave leads out below the cave's gate (map_escape_tbl): the wing is used up,
	// and a step up is back in the cave.
	[Fact]
	public void TheEscapeWingLeadsOutOfTheCaveBelowItsGate()
	{
		string[] screens = Field(Game.ToWorld + Chests + Game.WorldToCave + "key Menu\nwait 20\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 300\n"
			+ "key Menu\nwait 20\nkey A\nwait 30\nshow\nkey Menu\nwait 20\nkey Menu\nwait 20\nkey UpArrow 10\nwait 200\nshow\n").Split("--- screen");
		Assert.Contains("誰に使用しますか？", screens[1]);
		Assert.Contains("bgm 0", screens[2]);   // the world map
		Assert.DoesNotContain("だっしゅつのつばさ", screens[2]);
		Assert.Contains("bgm 3", screens[3]);   // the cave
	}

	// The start village is on the town wing's list (Items, the second item) from a new game on (its visited
	// bit, which game_data_init sets): yes lands below its gate, one step from the village.
	[Fact]
	public void TheTownWingJumpsToTheStartVillage()
	{
		string[] screens = Field(Game.ToWorld + Chests + "key Menu\nwait 20\nkey A\nwait 30\nkey RightArrow\nwait 10\nkey A\nwait 30\nshow\n"
			+ "key A\nwait 30\nshow\nkey A\nwait 160\nshow\nkey UpArrow 30\nwait 200\nshow\n").Split("--- screen");
		Assert.Contains("行きたい場所を選択してください。", screens[1]);
		Assert.Contains("281,151 はじまりの村", screens[1]);   // its label beside its point
		Assert.Contains("はじまりの村へ移動しますか？", screens[2]);
		Assert.DoesNotContain("bgm 2", screens[3]);
		Assert.Contains("bgm 2", screens[4]);   // the village
	}

	// The ship (character 1), spoken to from the shore east of it, takes the party aboard; it sails west
	// over the sea only, and A facing the west shore puts the party ashore (B_OFF parks the ship), a few
	// steps below the village's gate.
	[Fact]
	public void TheShipSailsAcrossTheSeaToTheVillage()
	{
		string[] screens = Field("show\n" + Game.ToWorld + "key DownArrow 6\nwait 20\nkey LeftArrow 4\nwait 20\nkey A\nwait 120\n"
			+ "key LeftArrow 100\nwait 30\nkey A\nwait 60\nshow\nkey A\nwait 100\nkey UpArrow 50\nwait 200\nshow\n").Split("--- screen");
		Assert.Contains("船をおりた。", screens[2]);
		Assert.DoesNotContain("bgm 2", screens[2]);
		Assert.Contains("bgm 2", screens[3]);   // the village
	}

	// The airship (character 2) waits on the land south of the sea: A on its cell boards it. Over the
	// mountains south of it A finds no ground to come down on and it rises again; across the sea it lands
	// north of it (B_OFF parks it). Boarded again, the town wing takes the party to the village's gate and
	// the airship beside it (air_ship_jump_pos_tbl), where it is boarded and lands once more.
	[Fact]
	public void TheAirshipFliesOverSeaAndMountainsLandsOnLandAndTakesTheTownWing()
	{
		string[] screens = Field(Game.ToWorld + Chests + "key DownArrow 48\nwait 20\nkey LeftArrow 40\nwait 20\nkey A\nwait 60\n"
			+ "key DownArrow 3\nwait 20\nkey A\nwait 60\nshow\nkey UpArrow 15\nwait 20\nkey A\nwait 60\nshow\nkey A\nwait 30\nkey A\nwait 60\n"
			+ "key Menu\nwait 20\nkey A\nwait 30\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 160\n"
			+ "key RightArrow 12\nwait 10\nkey UpArrow 12\nwait 10\nkey A\nwait 60\nkey A\nwait 60\nshow\n").Split("--- screen");
		Assert.DoesNotContain("飛空艇をおりた。", screens[1]);
		Assert.Contains("飛空艇をおりた。", screens[2]);
		Assert.Contains("はじまりの村へ移動しますか？", screens[3]);
		Assert.Contains("飛空艇をおりた。", screens[4]);
	}
}
