// Stand-in of the Unity engine API for running the game off-engine: resources read from a folder, and asset bundles.
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		internal TextAsset(string name, byte[] bytes) { this.name = name; this.bytes = bytes; }
	}

	public static class Resources
	{
		// The Resources folder; the player sets it.
		public static string root = "Assets/Resources";

		// "dir/name" finds root/dir/name.<ext>; the extension chooses the kind of asset. Null when no file.
		public static Object Load(string path)
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, name + ".*")) {
				if (Path.GetFileNameWithoutExtension(file) != name) continue;
				switch (Path.GetExtension(file).ToLowerInvariant()) {
				case ".bytes": case ".txt":
					return new TextAsset(name, File.ReadAllBytes(file));
				case ".png": case ".jpg":
					Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
					tex.LoadImage(File.ReadAllBytes(file));
					return tex;
				case ".ttf": case ".otf": case ".font":
					return new Font(name);
				case ".fbx":
					// A model: one renderer (a placeholder file carries no mesh). The asset is not in the scene.
					GameObject model = new GameObject(name) { active = false };
					model.AddComponent<MeshRenderer>();
					return model;
				case ".mat":
					return new Material(File.ReadAllText(file)) { name = name };
				case ".wav": case ".ogg": case ".mp3":
					return new AudioClip { name = name };
				}
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static void UnloadUnusedAssets() { }
	}

	// A bundle file opens when it exists, but no asset is ever found in it.
	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path)
		{
			return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
		}

		public Object Load(string name) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
