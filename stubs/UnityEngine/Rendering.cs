// Stand-in of the Unity engine API for running the game off-engine: camera, meshes, materials, textures and fonts.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		// The screen size in pixels; the player may change it before the game starts.
		public static int screenWidth = 960;
		public static int screenHeight = 640;

		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth { get { return (int)(screenWidth * rect.width + 0.5f); } }
		public int pixelHeight { get { return (int)(screenHeight * rect.height + 0.5f); } }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public bool useOcclusionCulling { get; set; } = true;
		public Matrix4x4 worldToCameraMatrix { get; set; }

		// Plain orthographic mapping around the camera position (rotation and perspective are not
		// modelled): viewport 0..1 spans 2*orthographicSize in height, z is the distance from the camera.
		float halfHeight { get { return orthographicSize; } }
		float halfWidth { get { return orthographicSize * (screenWidth * rect.width) / (screenHeight * rect.height); } }

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2 * halfWidth, c.y + (p.y - 0.5f) * 2 * halfHeight, c.z + p.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * halfWidth) + 0.5f, (p.y - c.y) / (2 * halfHeight) + 0.5f, p.z - c.z);
		}

		public Ray ViewportPointToRay(Vector3 p)
		{
			return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), new Vector3(0, 0, 1));
		}
	}

	// Keeps what it is given; the player reads it back to print the screen.
	public class Mesh : Object
	{
		List<int[]> triangles = new List<int[]> { new int[0] };
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];

		public int subMeshCount
		{
			get { return triangles.Count; }
			set {
				while (triangles.Count < value) triangles.Add(new int[0]);
				if (triangles.Count > value) triangles.RemoveRange(value, triangles.Count - value);
			}
		}

		public void SetTriangles(int[] tris, int submesh) { triangles[submesh] = tris; }
		public int[] GetTriangles(int submesh) { return triangles[submesh]; }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			for (int i = 0; i < triangles.Count; i++) triangles[i] = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Renderer : Component
	{
		public Material[] materials { get; set; } = new Material[0];
		public Bounds bounds { get; set; }
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public string shaderSource;
		public Material(string contents) { shaderSource = contents; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

		// Only the size is taken from the image: a PNG's IHDR header gives width and height.
		public bool LoadImage(byte[] data)
		{
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public struct CharacterInfo
	{
		public int index;
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	// Every character has a glyph: 32 pixels wide from U+0100 up, 16 below, 32 high. Each character
	// owns one 256-pixel-wide cell of a 65536-cell atlas, and its uv covers the middle half of that
	// cell, so the game's clipping and edge offsets (pixels / atlas width) stay inside the cell and
	// CharFromUV gives the character back from any corner of the quad the game builds.
	public class Font : Object
	{
		const int cell = 256;
		public Material material { get; set; }

		public Font(string name)
		{
			this.name = name;
			material = new Material("") { mainTexture = new Texture2D(65536 * cell, 32, TextureFormat.RGBA32, false) { name = "font" } };
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			float w = ch >= 0x100 ? 32 : 16;
			info = new CharacterInfo {
				index = ch,
				width = w,
				vert = new Rect(0, 0, w, -32),
				uv = new Rect((ch + 0.25f) / 65536f, 0, 0.5f / 65536f, 1),
				flipped = false,
			};
			return true;
		}

		public void RequestCharactersInTexture(string characters) { }

		// The character whose glyph a uv of this font's atlas points at.
		public static char CharFromUV(Vector2 uv) { return (char)(int)System.Math.Floor(uv.x * 65536.0); }
	}
}
