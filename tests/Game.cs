// Runs the game through the player as a user would: a steps file in, the printed screens out.
using System.Diagnostics;
using System.IO;

static class Game
{
	// Start-up on a save folder started before: the logo, and a tap on the title.
	public const string ToTitleAgain = "wait 150\ntap 480 300\nwait 30\n";

	// Start-up up to the title on a fresh save folder: the notice, the analytics question, the
	// download to internal memory, the logo, and a tap on the title.
	public const string ToTitle = "wait 200\ntap 480 320\nwait 20\ntap 480 490\nwait 30\ntap 480 330\nwait 60\ntap 480 410\n" + ToTitleAgain;

	// From the title to the start map: NEW GAME, NORMAL, the prologue hurried by holding select, and
	// the first arrival's message closed. The player stands on cell (5, 7).
	public const string ToField = "tap 480 440\nwait 30\ntap 356 420\nwait 30\nkey A 60\nwait 300\nkey A\nwait 20\n";

	// From the start to the forest and on to the world map (the player on cell 23, 14 facing west).
	public const string ToWorld = "key RightArrow 56\nwait 60\nkey RightArrow 4\nwait 10\nkey DownArrow 30\nwait 10\nkey LeftArrow 30\nwait 200\n";

	// From the world map around the sea by its south shore and west end, east below the chests to cell 21, 13,
	// and up through the north cave's gate (21, 11) to its arrival (2, 4), facing east.
	public const string WorldToCave = "key DownArrow 60\nwait 10\nkey LeftArrow 150\nwait 10\nkey UpArrow 50\nwait 10\nkey RightArrow 95\nwait 10\nkey UpArrow 40\nwait 200\n";
	public const string ToCave = ToWorld + WorldToCave;

	// A steps file of tests/ (copied beside the tests).
	public static string Steps(string name)
	{
		return File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, name));
	}

	// Start-up on a fresh save, then a fixed seed in the system save (savedata0, bytes 110-125), which a
	// first start takes from the clock, so a battle's rolls go the same way each time; the voices off
	// (byte 27) unless asked for, as a battle's opening voice is drawn from the same rolls.
	public static string Seeded(uint s = 1, bool voices = false)
	{
		string save = NewSave();
		Run(save, ToTitle);
		string file = Path.Combine(save, "savedata0");
		byte[] sys = File.ReadAllBytes(file);
		uint[] seed = { s, s * 69069 + 1, s * 1103515245 + 12345, s ^ 0x5bd1e995 };
		for (int i = 0; i < 4; i++)
			System.BitConverter.GetBytes(seed[i]).CopyTo(sys, 110 + 4 * i);
		if (!voices)
			sys[27] = 0;
		File.WriteAllBytes(file, sys);
		return save;
	}

	// A seeded save holding points bought before (the store stand-in sells none), written into the point
	// record (savedata6, LE32 at 0).
	public static string WithPoints(int points)
	{
		string save = Seeded();
		byte[] record = new byte[40];
		System.BitConverter.GetBytes(points).CopyTo(record, 0);
		File.WriteAllBytes(Path.Combine(save, "savedata6"), record);
		return save;
	}

	// The control type the options store in the system save (savedata0, byte 28): 0 タッチＡ, 1 タッチＢ, 2 the pad.
	public static void ControlType(string save, byte type)
	{
		string file = Path.Combine(save, "savedata0");
		byte[] sys = File.ReadAllBytes(file);
		sys[28] = type;
		File.WriteAllBytes(file, sys);
	}

	// The map (299) and the position (294, 295) in a save file: a slot, or the quick save 5.
	public static int[] Place(string save, int file)
	{
		byte[] d = File.ReadAllBytes(Path.Combine(save, "savedata" + file));
		return new int[] { System.BitConverter.ToInt16(d, 2000 + 299 * 2), System.BitConverter.ToInt16(d, 2000 + 294 * 2), System.BitConverter.ToInt16(d, 2000 + 295 * 2) };
	}

	public static string NewSave()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Run(string save, string steps, string server = null)
	{
		string file = Path.Combine(save, "steps.txt");
		File.WriteAllText(file, steps);
		var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		foreach (string a in new[] { Path.Combine(System.AppContext.BaseDirectory, "Player.dll"), file, "--save", save })
			info.ArgumentList.Add(a);
		if (server != null) {
			info.ArgumentList.Add("--server");
			info.ArgumentList.Add(server);
		}
		using Process p = Process.Start(info);
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output;
	}
}
