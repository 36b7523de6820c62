// Stand-in for the Unity engine (UnityEngine): materials, shaders, textures, sprites, meshes, gradients (state only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> mShaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> mIds = new Dictionary<string, int>();

		// Any shader name is known: the first request makes it.
		public static Shader Find(string aName)
		{
			Shader s;
			if (aName == null) return null;
			// Shader.Find in Unity returns null when no shader has that name, but this stub makes
			// and caches a new Shader for any non-null name, so a lookup by name never fails.
			if (!mShaders.TryGetValue(aName, out s) || s == null) mShaders[aName] = s = new Shader { name = aName };
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = -1;
		readonly Dictionary<string, float> mFloats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();

		public Material(Shader aShader) { shader = aShader; }
		Material() { }	// for materials loaded from asset files
		public Material(Material aSource)
		{
			shader = aSource.shader; name = aSource.name; renderQueue = aSource.renderQueue;
			mFloats = new Dictionary<string, float>(aSource.mFloats); mColors = new Dictionary<string, Color>(aSource.mColors);
			mTextures = new Dictionary<string, Texture>(aSource.mTextures); mVectors = new Dictionary<string, Vector4>(aSource.mVectors);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		// A property exists once the material holds a value for it.
		public bool HasProperty(string aName) { return mFloats.ContainsKey(aName) || mColors.ContainsKey(aName) || mTextures.ContainsKey(aName) || mVectors.ContainsKey(aName); }
		public void SetFloat(string aName, float aValue) { mFloats[aName] = aValue; }
		public float GetFloat(string aName) { float v; mFloats.TryGetValue(aName, out v); return v; }
		public void SetInt(string aName, int aValue) { mFloats[aName] = aValue; }
		public int GetInt(string aName) { return (int)GetFloat(aName); }
		public void SetColor(string aName, Color aValue) { mColors[aName] = aValue; }
		public Color GetColor(string aName) { Color v; mColors.TryGetValue(aName, out v); return v; }
		public void SetTexture(string aName, Texture aValue) { mTextures[aName] = aValue; }
		public Texture GetTexture(string aName) { Texture v; mTextures.TryGetValue(aName, out v); return v; }
		// Offset and scale are kept as a vector (scale x, scale y, offset x, offset y) named like Unity's "_ST" one.
		public void SetTextureOffset(string aName, Vector2 o) { Vector4 st = ST(aName); st.z = o.x; st.w = o.y; mVectors[aName + "_ST"] = st; }
		public Vector2 GetTextureOffset(string aName) { Vector4 st = ST(aName); return new Vector2(st.z, st.w); }
		Vector4 ST(string aName) { Vector4 v; return mVectors.TryGetValue(aName + "_ST", out v) ? v : new Vector4(1f, 1f, 0f, 0f); }
	}

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public TextureWrapMode wrapMode;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		Color32[] mPixels;
		public TextureFormat format { get; private set; }

		public Texture2D(int aWidth, int aHeight) : this(aWidth, aHeight, TextureFormat.RGBA32, true) { }
		public Texture2D(int aWidth, int aHeight, TextureFormat aFormat, bool aMipmap) { m_Width = aWidth; m_Height = aHeight; format = aFormat; }

		Color32[] Pixels { get { int n = m_Width * m_Height; if (mPixels == null || mPixels.Length != n) mPixels = new Color32[n]; return mPixels; } }
		/// <summary>
		/// Coordinates outside the texture are ignored here, whereas Unity clamps or repeats them
		/// according to wrapMode.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = c; }
		public void SetPixels32(Color32[] aColors) { if (aColors.Length != m_Width * m_Height) throw new ArgumentException("Texture2D.SetPixels32: size of data does not match the texture"); aColors.CopyTo(Pixels, 0); }
		public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }
		public void SetPixels(Color[] aColors) { if (aColors.Length != m_Width * m_Height) throw new ArgumentException("Texture2D.SetPixels: size of data does not match the texture"); for (int i = 0; i < aColors.Length; i++) Pixels[i] = aColors[i]; }
		/// <summary>
		/// Both Apply overloads do nothing in this stub, while in Unity they upload the changed
		/// pixels to the GPU copy of the texture.
		/// </summary>
		public void Apply() { }
		public void Apply(bool aUpdateMipmaps, bool aMakeNoLongerReadable = false) { }
		public bool Resize(int aWidth, int aHeight) { m_Width = aWidth; m_Height = aHeight; mPixels = null; return true; }

		// Reads the size of a PNG or JPEG image (its pixels are not decoded: they are left clear).
		public bool LoadImage(byte[] aData)
		{
			int w = 0, h = 0;
			if (aData == null || aData.Length < 24) return false;
			if (aData[0] == 0x89 && aData[1] == 'P' && aData[2] == 'N' && aData[3] == 'G') { w = BE(aData, 16, 4); h = BE(aData, 20, 4); }
			else if (aData[0] == 0xFF && aData[1] == 0xD8)
			{
				for (int i = 2; i + 9 < aData.Length;)
				{
					if (aData[i] != 0xFF) { i++; continue; }
					int m = aData[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) { h = BE(aData, i + 5, 2); w = BE(aData, i + 7, 2); break; }
					if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
					i += 2 + BE(aData, i + 2, 2);
				}
			}
			if (w <= 0 || h <= 0) { Resize(8, 8); return false; }
			Resize(w, h);
			return true;
		}
		static int BE(byte[] d, int o, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[o + i]; return v; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D aTexture, Rect aRect, Vector2 aPivot, float aPixelsPerUnit = 100f)
		{
			// aPixelsPerUnit is ignored. The normalised pivot becomes pixels of the rect, as
			// Unity's Sprite.pivot reports it, so (0.5, 0.5) on a 64x32 rect gives (32, 16).
			return new Sprite { texture = aTexture, rect = aRect, pivot = new Vector2(aPivot.x * aRect.width, aPivot.y * aRect.height) };
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; bounds = new Bounds(); }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		// Each vertex gets the normalised sum of the normals of the triangles that use it (clockwise faces point out).
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 f = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color aColor, float aTime) { color = aColor; time = aTime; }
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float aAlpha, float aTime) { alpha = aAlpha; time = aTime; }
	}

	[Serializable]
	public class Gradient
	{
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] aColorKeys, GradientAlphaKey[] aAlphaKeys) { colorKeys = aColorKeys; alphaKeys = aAlphaKeys; }

		// Blends the keys linearly.
		public Color Evaluate(float t)
		{
			Color c = Color.white;
			if (colorKeys.Length > 0)
			{
				int i = 0;
				while (i < colorKeys.Length - 1 && colorKeys[i + 1].time < t) i++;
				GradientColorKey a = colorKeys[i], b = colorKeys[Math.Min(i + 1, colorKeys.Length - 1)];
				c = t <= a.time || b.time <= a.time ? a.color : Color.Lerp(a.color, b.color, (t - a.time) / (b.time - a.time));
			}
			if (alphaKeys.Length > 0)
			{
				int i = 0;
				while (i < alphaKeys.Length - 1 && alphaKeys[i + 1].time < t) i++;
				GradientAlphaKey a = alphaKeys[i], b = alphaKeys[Math.Min(i + 1, alphaKeys.Length - 1)];
				c.a = t <= a.time || b.time <= a.time ? a.alpha : Mathf.Lerp(a.alpha, b.alpha, (t - a.time) / (b.time - a.time));
			}
			return c;
		}
	}
}
