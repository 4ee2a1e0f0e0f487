// Stand-in of the Unity engine API for running the game off-engine: web requests, served from a local folder.
using System;
using System.IO;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		// The download server's folder; null means no server can be reached.
		public static string serverRoot;

		public byte[] bytes { get; }
		public string error { get; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }

		// "http://host/a/b.bin" is read from serverRoot/a/b.bin at once.
		public WWW(string url)
		{
			bytes = new byte[0];
			if (serverRoot == null) { error = "couldn't connect to host"; return; }
			string path = Uri.UnescapeDataString(new Uri(url).AbsolutePath).TrimStart('/');
			string file = Path.Combine(serverRoot, path);
			if (!File.Exists(file)) { error = "404 Not Found"; return; }
			bytes = File.ReadAllBytes(file);
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
