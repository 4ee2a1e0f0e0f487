// Jobs 24, 25 and 29: the title's and the field's options, help, and the controller button settings.
using System.IO;
using Xunit;

public class HelpOptionTests
{
	// The title's OPTION button (the first tap moves the cursor to it, the second opens it).
	const string ToOptions = "tap 480 560\nwait 30\ntap 480 560\nwait 30\n";
	// The title's HELP button, the same way.
	const string ToHelp = "tap 160 560\nwait 30\ntap 160 560\nwait 30\n";

	[Fact]
	public void HelpOpensATopicDraggedAndPagedOnAndGoesBackToTheTitle()
	{
		string output = Game.Run(Game.NewSave(), Game.ToTitle + ToHelp + "show\ntap 250 240\nwait 20\n"
			+ "drag 600 500 600 150 20\nwait 30\nshow\ndrag 600 150 600 500 20\nwait 30\nshow\n"
			+ "key RightArrow\nwait 5\nkey RightArrow 10\nwait 5\nshow\nback\nwait 10\nback\nwait 20\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("画面のタッチとキーでの操作の仕方です。", screens[^5]);
		Assert.Contains("オプション", screens[^5]);
		// The topic dragged up to its end, then down back to its top.
		Assert.Contains("463,134 タッチすると決定です。", screens[^4]);
		Assert.Contains("おわり", screens[^4]);
		Assert.Contains("463,134 タッチでの操作", screens[^3]);
		Assert.DoesNotContain("おわり", screens[^3]);
		Assert.Contains("おわり", screens[^2]);
		Assert.DoesNotContain("463,134 タッチでの操作", screens[^2]);
		Assert.Contains("ＮＥＷ　ＧＡＭＥ", screens[^1]);
	}

	// A topic shorter than a page (the field's) stays at its top on a page-on, a line down and a touch on its
	// text; back on the title, its contact button is where it was.
	[Fact]
	public void AHelpTopicShorterThanAPageStaysAtItsTop()
	{
		string output = Game.Run(Game.NewSave(), Game.ToTitle + ToHelp + "tap 710 240\nwait 10\ntap 710 240\nwait 20\n"
			+ "key RightArrow\nwait 10\nkey DownArrow 10\nwait 10\ntap 600 300\nwait 10\nshow\nback\nwait 10\nback\nwait 20\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("463,134 移動", screens[^2]);
		Assert.Contains("463,434 開けたりします。", screens[^2]);
		Assert.DoesNotContain("error:", output);
		Assert.Contains("750,13 攻略／お問い合わせ", screens[^1]);
	}

	[Fact]
	public void OptionsChangeIsKeptInTheSystemSaveAndTheVolumesReset()
	{
		string save = Game.NewSave();
		// The text speed (first row) is confirmed by a tap; four pages on, the volume reset is
		// asked and answered yes; a page on, the data sending that the analytics question names is
		// turned on.
		string output = Game.Run(save, Game.ToTitle + ToOptions + "tap 654 273\nwait 10\nshow\n"
			+ "key RightArrow\nwait 20\nkey RightArrow\nwait 20\nkey RightArrow\nwait 20\nkey RightArrow\nwait 20\n"
			+ "tap 654 573\nwait 10\ntap 654 573\nwait 10\nshow\ntap 628 365\nwait 10\nkey RightArrow\nwait 20\nkey A\nwait 10\nshow\nback\nwait 20\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("630,261 速い", screens[^4]);
		Assert.Contains("音量を初期設定に戻しますか？", screens[^3]);
		Assert.Contains("108,263 データ送信", screens[^2]);
		Assert.Contains("ＮＥＷ　ＧＡＭＥ", screens[^1]);
		byte[] sys = File.ReadAllBytes(Path.Combine(save, "savedata0"));
		Assert.Equal(1, sys[6]);
		Assert.Equal(new byte[] { 40, 60, 80 }, new[] { sys[2], sys[26], sys[27] });
		Assert.Equal(1, sys[48]);   // the analytics answer (no) changed
		Assert.Contains("630,261 速い", Game.Run(save, Game.ToTitleAgain + ToOptions));
	}

	// The field's options (the main menu's system, its fourth entry), where the difficulty can be changed:
	// HARD, and the options left (the level change is reported with the story quest's place); the main
	// menu's quests then list on their story page the first story quest, which the first arrival gives.
	[Fact]
	public void TheDifficultyIsChangedFromTheFieldAndTheStoryQuestIsListed()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + Game.ToField + "key Menu\nwait 30\nkey DownArrow\nwait 10\n"
			+ "key RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\n"
			+ "key RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey DownArrow\nwait 10\nkey A\nwait 10\nshow\n"
			+ "key Menu\nwait 30\nkey Menu\nwait 30\nkey UpArrow\nwait 10\nkey A\nwait 30\nkey A\nwait 30\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("606,361 ＨＡＲＤ", screens[^2]);
		Assert.DoesNotContain("error:", output);
		Assert.Contains("348,148 ストーリークエスト０１", screens[^1]);
		Assert.Contains("444,193 旅立ち", screens[^1]);
		Assert.Equal(2, File.ReadAllBytes(Path.Combine(save, "savedata0"))[25]);
	}

	[Fact]
	public void ControllerSettingsTurnTheICadeOnAndSwapAButton()
	{
		string save = Game.NewSave();
		// Options page 3, the controller row; then ON by the cursor, and the Y button for select.
		string output = Game.Run(save, Game.ToTitle + ToOptions + "key RightArrow\nwait 20\nkey RightArrow\nwait 20\n"
			+ "tap 654 473\nwait 10\ntap 654 473\nwait 10\nshow\nkey RightArrow\nwait 10\nkey RightArrow\nwait 10\n"
			+ "key DownArrow\nwait 10\nkey Y\nwait 10\nshow\nback\nwait 20\n");
		string[] screens = output.Split("--- screen");
		Assert.Contains("iCade 設定", screens[^3]);
		Assert.Contains("610,172 Ｋ", screens[^3]);
		Assert.Contains("610,172 Ｙ", screens[^2]);
		Assert.Contains("文字送り", screens[^1]);
		byte[] sys = File.ReadAllBytes(Path.Combine(save, "savedata0"));
		Assert.Equal(1, sys[101]);
		Assert.Equal(4, sys[102]);   // select on Y
		Assert.Equal(9, sys[104]);   // the menu, which had Y, takes select's K
	}
}
