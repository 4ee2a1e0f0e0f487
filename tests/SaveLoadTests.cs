// Job 23: saving to a slot from the field menu, loading it from the title and from the menu, and
// Continue from the quick save that walking writes.
using System.IO;
using Xunit;

public class SaveLoadTests
{
	// From the start map east into the forest, where the hero arrives on (120, 300) of map 18.
	const string ToForest = "key RightArrow 56\nwait 120\n";
	// The field menu's System icon (8: down, three right) opened.
	const string SystemMenu = "key Menu\nwait 30\nkey DownArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n";
	// Save, data slot 1, yes.
	const string SaveSlot1 = SystemMenu + "key A\nwait 30\nkey A\nwait 30\nkey A\nwait 30\n";

	static string Last(string output)
	{
		return output.Substring(output.LastIndexOf("--- screen"));
	}

	[Fact]
	public void ASlotSavedFromTheMenuLoadsFromTheTitlesLoadGame()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + Game.ToField + ToForest + SaveSlot1);
		Assert.Contains("データ．１にセーブしました", output);
		Assert.Equal(new[] { 18, 120, 300 }, Game.Place(save, 2));

		// Without the quick save the title's cursor starts on LOAD GAME; the loaded game writes a
		// new quick save where it puts the hero.
		File.Delete(Path.Combine(save, "savedata5"));
		output = Game.Run(save, Game.ToTitleAgain + "tap 800 440\nwait 60\nkey A\nwait 10\nkey A\nwait 30\nshow\nkey A\nwait 60\n");
		Assert.Contains("データ．１をロードしますか？", output);
		Assert.Contains("東の森", Last(output));
		Assert.Equal(new[] { 18, 120, 300 }, Game.Place(save, 5));
	}

	[Fact]
	public void ContinueLoadsTheQuickSaveWrittenOnWalking()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle + Game.ToField + ToForest);
		Assert.Equal(new[] { 18, 120, 300 }, Game.Place(save, 5));
		string output = Game.Run(save, Game.ToTitleAgain + "show\ntap 160 440\nwait 60\n");
		Assert.Contains("ＣＯＮＴＩＮＵＥ", output);
		Assert.Contains("東の森", Last(output));
	}

	// A step by keys, then a tap walk up to the villager: Continue resumes below him, where he talks.
	[Fact]
	public void ContinueResumesWhereATapWalkLeftTheHero()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle + Game.ToField + "key LeftArrow 4\nwait 30\ntap 500 140\nwait 90\n");
		string output = Game.Run(save, Game.ToTitleAgain + "tap 160 440\nwait 60\nkey UpArrow 1\nwait 10\nkey A\nwait 60\nshow\n");
		Assert.Contains("村人「やあ、旅の人。", output);
	}

	[Fact]
	public void ASlotLoadsFromTheMenuBackToWhereItWasSaved()
	{
		string output = Game.Run(Game.NewSave(), Game.ToTitle + Game.ToField + ToForest + SaveSlot1
			+ "back\nwait 30\nback\nwait 30\nback\nwait 30\nback\nwait 30\nkey LeftArrow 30\nwait 30\nshow\n"   // out of the menus, back to the village
			+ SystemMenu + "key RightArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\nshow\nkey A\nwait 60\n");
		Assert.Contains("はじまりの村", output);
		Assert.Contains("注意：現在のプレイ状況は失われます！", output);
		Assert.Contains("東の森", Last(output));
	}
}
