// Stand-in of the Unity engine API for running the game off-engine: application, device and logging.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, WindowsPlayer = 2, WindowsWebPlayer = 5, WindowsEditor = 7, Android = 11, LinuxPlayer = 13,
	}

	public static class Application
	{
		// A desktop player: the game reads the keyboard (arrows, A/B/X/Y/R/L/P/M/H) there.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get; set; } = "save";
		// Set by Quit; the player stops when it sees it.
		public static bool isQuitting;
		public static readonly List<string> openedUrls = new List<string>();

		public static void Quit() { isQuitting = true; }
		public static void OpenURL(string url)
		{
			System.Console.WriteLine("open url: " + url);
			openedUrls.Add(url);
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static void Vibrate() { }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return System.Environment.OSVersion.VersionString; } }
		public static string graphicsDeviceName { get { return "none"; } }
	}

	public static class Debug
	{
		public static void Log(object message) { System.Console.WriteLine(message); }
	}
}

// Named by a using directive only.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
