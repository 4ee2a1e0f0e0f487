// Jobs 1-3: start-up, the external data check and download, the title and its quit dialog.
using System.IO;
using Xunit;

public class StartTests
{
	static string ServerFile(string name)
	{
		return Path.Combine(System.AppContext.BaseDirectory, "server", "apk_files", "AD00960010", name);
	}

	[Fact]
	public void FirstRunShowsTheNoticeAndSavesTheAnalyticsAnswer()
	{
		string save = Game.NewSave();
		string first = Game.Run(save, "wait 30\nshow\nwait 170\ntap 480 320\nwait 20\nshow\ntap 480 570\nwait 30\n");
		Assert.Contains("はじめに", first);
		Assert.Contains("匿名で送信してもよろしいですか？", first);
		byte[] sys = File.ReadAllBytes(Path.Combine(save, "savedata0"));
		Assert.Equal(256, sys.Length);
		Assert.Equal(1, sys[0]);
		Assert.Equal(1, sys[49]);   // notice and question answered
		Assert.Equal(1, sys[48]);   // the second choice: send
		string second = Game.Run(save, "wait 30\n");
		Assert.DoesNotContain("はじめに", second);
		Assert.Contains("アプリに必要なデータをダウンロードします。", second);
	}

	// The random seed (savedata0, bytes 110-125) is taken from the clock on the first start and kept by
	// the next.
	[Fact]
	public void TheFirstStartStoresAClockSeedThatTheNextStartKeeps()
	{
		string save = Game.NewSave();
		Game.Run(save, Game.ToTitle);
		byte[] seed = File.ReadAllBytes(Path.Combine(save, "savedata0"))[110..126];
		Assert.Contains(seed, b => b != 0);
		Game.Run(save, "wait 150\n");
		Assert.Equal(seed, File.ReadAllBytes(Path.Combine(save, "savedata0"))[110..126]);
	}

	[Fact]
	public void DownloadedDataIsCheckedAndACorruptFileIsFetchedAgain()
	{
		string save = Game.NewSave();
		Assert.Contains("ＮＥＷ　ＧＡＭＥ", Game.Run(save, Game.ToTitle));
		Assert.Equal(File.ReadAllBytes(ServerFile("data00.bin")), File.ReadAllBytes(Path.Combine(save, "data00.bin")));
		Assert.Equal(File.ReadAllBytes(ServerFile("data00_hs.bin")), File.ReadAllBytes(Path.Combine(save, "data00_hs.bin")));

		string again = Game.Run(save, Game.ToTitleAgain);
		Assert.DoesNotContain("ダウンロード", again);
		Assert.Contains("ＮＥＷ　ＧＡＭＥ", again);

		File.WriteAllText(Path.Combine(save, "data00.bin"), "corrupted");
		string fixedRun = Game.Run(save, "wait 60\nshow\ntap 480 310\nwait 60\n");
		Assert.Contains("データが破損しているか、見つからない。", fixedRun);
		Assert.Contains("データのダウンロードが終了しました。", fixedRun);
		Assert.Equal(File.ReadAllBytes(ServerFile("data00.bin")), File.ReadAllBytes(Path.Combine(save, "data00.bin")));
	}

	[Fact]
	public void AServerThatDoesNotAnswerEndsInTheErrorAndQuits()
	{
		string output = Game.Run(Game.NewSave(), "wait 200\ntap 480 320\nwait 20\ntap 480 490\nwait 30\ntap 480 330\nwait 60\ntap 480 410\nwait 10\n", "none");
		Assert.Contains("エラーが発生しました。", output);
		Assert.EndsWith("quit", output.Substring(0, output.LastIndexOf("--- screen")).Trim());
	}

	[Fact]
	public void TitleBackKeyAsksToQuitNoStaysAndYesQuits()
	{
		string save = Game.NewSave();
		string title = Game.Run(save, Game.ToTitle + "back\nwait 10\nshow\ntap 330 360\nwait 10\n");
		Assert.Contains("ＣＯＮＴＩＮＵＥ", title);
		Assert.Contains("ゲームを終了しますか？", title);
		Assert.DoesNotContain("quit", title);
		Assert.Contains("ＬＯＡＤ　ＧＡＭＥ", title.Substring(title.LastIndexOf("--- screen")));

		string quit = Game.Run(save, Game.ToTitleAgain + "back\nwait 10\ntap 640 360\nwait 5\ntap 640 360\nwait 10\n");
		Assert.Contains("quit", quit);
	}

	// Keys only after the logo: the first key only switches to key control, A opens NEW GAME (the cursor's
	// start), Right moves from NORMAL to HARD and A takes it; the prologue is hurried on to the start map.
	[Fact]
	public void ANewGameStartsByKeysAlone()
	{
		string save = Game.NewSave();
		string output = Game.Run(save, Game.ToTitle + "key A\nwait 10\nkey A\nwait 30\nkey RightArrow\nwait 10\nkey A\nwait 30\nkey A 60\nwait 300\n");
		Assert.Contains("――はじまりの村。", output);
		Assert.Equal(2, File.ReadAllBytes(Path.Combine(save, "savedata0"))[25]);   // HARD
	}
}
