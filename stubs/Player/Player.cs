// Stand-in of the Unity engine's player loop, for running the game off-engine: it creates the scene's
// object with the gameSystem component, calls what Unity calls (Awake, Start, Update each frame and the
// coroutines the game starts), feeds the input of a steps file and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Player
{
	static gameSystem game;
	static List<string> screen = new List<string>();
	static HashSet<string> errors = new HashSet<string>();

	// Player STEPS [--save DIR] [--resources DIR] [--server DIR]
	public static int Main(string[] args)
	{
		string here = AppContext.BaseDirectory;
		Application.persistentDataPath = "save";
		Resources.root = Path.Combine(here, "Resources");
		WWW.serverRoot = Path.Combine(here, "server");
		string steps = null;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--save": Application.persistentDataPath = args[++i]; break;
			case "--resources": Resources.root = args[++i]; break;
			case "--server": WWW.serverRoot = args[++i] == "none" ? null : args[i]; break;
			default: steps = args[i]; break;
			}
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		GameObject scene = new GameObject("Main Camera");
		scene.AddComponent<Camera>();
		game = scene.AddComponent<gameSystem>();
		new GameObject("Particle2").AddComponent<ParticleScript2>();
		Call("Awake");
		Call("Start");
		foreach (string line in steps == null ? new string[0] : File.ReadAllLines(steps)) {
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			if (!Step(w)) break;
		}
		Print();
		return 0;
	}

	// Runs one step; false once the game has quit.
	static bool Step(string[] w)
	{
		switch (w[0]) {
		case "wait":
			return Frames(int.Parse(w[1]));
		case "key":
		case "back":
			KeyCode key = w[0] == "back" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
			Input.SetKey(key, true);
			bool on = Frames(w.Length > 2 ? int.Parse(w[2]) : 2);
			Input.SetKey(key, false);
			return on && Frames(1);
		case "tap":
		case "drag":
			// A tap holds the finger still for a frame; a drag moves it to X2,Y2 over N frames.
			float x = float.Parse(w[1]), y = float.Parse(w[2]);
			var touches = new List<Touch> { Finger(TouchPhase.Began, x, y) };
			if (w[0] == "tap") touches.Add(Finger(TouchPhase.Stationary, x, y));
			else for (int i = 1, n = int.Parse(w[5]); i <= n; i++)
				touches.Add(Finger(TouchPhase.Moved, x + (float.Parse(w[3]) - x) * i / n, y + (float.Parse(w[4]) - y) * i / n));
			touches.Add(touches[^1] with { phase = TouchPhase.Ended });
			foreach (Touch t in touches) {
				Input.SetTouches(new[] { t });
				if (!Frames(1)) return false;
			}
			Input.SetTouches(null);
			return Frames(1);
		case "show":
			Print();
			return true;
		}
		throw new ArgumentException("unknown step: " + string.Join(" ", w));
	}

	// One finger at X,Y of the game's screen (Unity's touch origin is the bottom left).
	static Touch Finger(TouchPhase phase, float x, float y)
	{
		return new Touch { fingerId = 0, phase = phase, position = new Vector2(x, Camera.screenHeight - y) };
	}

	static bool Frames(int n)
	{
		for (int i = 0; i < n; i++) {
			Time.Advance(1f / 60f);
			Call("Update");
			try {
				MonoBehaviour.RunCoroutines();
			} catch (Exception e) {
				Report(e);
			}
			screen = Capture();
			Input.NextFrame();
			if (Application.isQuitting) {
				Console.WriteLine("quit");
				return false;
			}
		}
		return true;
	}

	// Unity calls the component's message methods by name and logs what they throw.
	static void Call(string method)
	{
		try {
			typeof(gameSystem).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(game, null);
		} catch (TargetInvocationException e) {
			Report(e.InnerException);
		}
	}

	static void Report(Exception e)
	{
		string text = e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace;
		if (errors.Add(text)) Console.WriteLine("error: " + text);
	}

	static void Print()
	{
		Console.WriteLine("--- screen");
		foreach (string line in screen) Console.WriteLine(line);
		// What the sound driver was asked to play since the last print.
		if (Slb.SndDrv.log.Count > 0) Console.WriteLine("sounds: " + string.Join(", ", Slb.SndDrv.log));
		Slb.SndDrv.log.Clear();
	}

	// The text runs drawn this frame, top to bottom, then the names of the images drawn. The outline and
	// shadow passes redraw a run a few pixels off; those copies are left out.
	static List<string> Capture()
	{
		var glyphs = new List<(float x, float y, float r, char c, Color col)>();
		var images = new List<string>();
		foreach (GameObject go in GameObject.all) {
			MeshFilter filter = go.GetComponent<MeshFilter>();
			MeshRenderer renderer = go.GetComponent<MeshRenderer>();
			if (!go.active || filter == null || renderer == null || filter.mesh == null) continue;
			Mesh mesh = filter.mesh;
			for (int s = 0; s < mesh.subMeshCount && s < renderer.materials.Length; s++) {
				Texture tex = renderer.materials[s] == null ? null : renderer.materials[s].mainTexture;
				if (tex == null) continue;
				int[] tris = mesh.GetTriangles(s);
				if (tex.name != "font") {
					if (tris.Length > 0 && !images.Contains(tex.name)) images.Add(tex.name);
					continue;
				}
				for (int i = 0; i + 5 < tris.Length; i += 6) {
					Vector3 a = mesh.vertices[tris[i]], b = mesh.vertices[tris[i] + 1];
					if (b.x > a.x) glyphs.Add((a.x, a.y, b.x, Font.CharFromUV(mesh.uv[tris[i]]), mesh.colors[tris[i]]));
				}
			}
		}
		// The outline pass draws four copies 2 px around the main glyph, the shadow pass one at +1,+1, each in
		// its own colour, and the bold pass one 1 px left in the same colour; the main pass comes last, so
		// walking back keeps it and drops the copies around it, and a run drawn twice in one place. A glyph
		// 2 px off in the main glyph's colour, with no outline around that glyph, is one of its own, as the
		// digits of a number drawn close.
		bool At(float x, float y, char c) => glyphs.Any(h => h.c == c && Math.Abs(h.x - x) < 0.5 && Math.Abs(h.y - y) < 0.5);
		bool Copy((float x, float y, float r, char c, Color col) g, (float x, float y, float r, char c, Color col) k)
		{
			int dx = (int)Math.Round(g.x - k.x), dy = (int)Math.Round(g.y - k.y);
			if (g.c != k.c || Math.Abs(dx) > 3 || Math.Abs(dy) > 3) return false;
			if (!g.col.Equals(k.col) || (dx == 1 && dy == 1) || (dx <= 0 && dx >= -1 && dy == 0)) return true;
			return Math.Abs(dx) + Math.Abs(dy) == 2 && dx * dy == 0
				&& At(k.x - 2, k.y, k.c) && At(k.x + 2, k.y, k.c) && At(k.x, k.y - 2, k.c) && At(k.x, k.y + 2, k.c);
		}
		var kept = new List<(float x, float y, float r, char c, Color col)>();
		for (int i = glyphs.Count - 1; i >= 0; i--) {
			var g = glyphs[i];
			if (!kept.Any(k => Copy(g, k))) kept.Add(g);
		}
		var runs = new List<(float x, float y, float r, string s)>();
		foreach (var g in kept.OrderBy(g => Math.Round(g.y)).ThenBy(g => g.x)) {
			int last = runs.Count - 1;
			if (last >= 0 && Math.Abs(runs[last].y - g.y) < 1 && g.x > runs[last].x && g.x < runs[last].r + 2) {
				runs[last] = (runs[last].x, runs[last].y, g.r, runs[last].s + g.c);
			} else {
				runs.Add((g.x, g.y, g.r, g.c.ToString()));
			}
		}
		var lines = new List<string>();
		foreach (var r in runs) if (r.s.Trim().Length > 0) lines.Add(Math.Round(r.x) + "," + Math.Round(r.y) + " " + r.s.TrimEnd());
		if (images.Count > 0) lines.Add("images: " + string.Join(" ", images));
		return lines;
	}

}
