// Stand-in for the maker's engine library (FrimaEngine): small utilities and components (locks, easing, polygons, sprites, ...).
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

namespace FrimaEngine
{
	// Named locks, each held by any number of holders; locked while any lock is held.
	public class DictionaryLock : IDisposable
	{
		private readonly Dictionary<string, List<object>> mLocks = new Dictionary<string, List<object>>();

		public void AddLock(string aKey, object aHolder = null)
		{
			List<object> lHolders;
			if (!mLocks.TryGetValue(aKey, out lHolders)) mLocks[aKey] = lHolders = new List<object>();
			lHolders.Add(aHolder);
		}

		public void RemoveLock(string aKey, object aHolder = null)
		{
			List<object> lHolders;
			if (!mLocks.TryGetValue(aKey, out lHolders)) return;
			lHolders.Remove(aHolder);
			if (lHolders.Count == 0) mLocks.Remove(aKey);
		}

		public bool HasLock(string aKey) { return mLocks.ContainsKey(aKey); }
		public bool IsLocked() { return mLocks.Count > 0; }
		public void Clear() { mLocks.Clear(); }
		public void Dispose() { Clear(); }
	}

	// Each curve holds its start value before t = 0 and its end value from t = d on.
	public static class Easing
	{
		public static float QuadEaseOut(float t, float b, float c, float d)
		{
			t = Mathf.Clamp01(t / d);
			return -c * t * (t - 2f) + b;
		}

		public static float QuadEaseInOut(float t, float b, float c, float d)
		{
			t = Mathf.Clamp01(t / d) * 2f;
			if (t < 1f) return c / 2f * t * t + b;
			t -= 1f;
			return -c / 2f * (t * (t - 2f) - 1f) + b;
		}
	}

	public static class FlagHelper
	{
		public static bool ContainsFlag(int aValue, int aFlag) { return (aValue & aFlag) == aFlag; }
	}

	// Meshes from polygons in the XZ plane (polygon point (x, y) = world (x, 0, y)).
	public static class PolygonTools
	{
		public static bool IsPolygonClockwise(Vector2[] aPolygon)
		{
			float lSum = 0f;
			for (int i = 0; i < aPolygon.Length; i++)
			{
				Vector2 a = aPolygon[i], b = aPolygon[(i + 1) % aPolygon.Length];
				lSum += (b.x - a.x) * (b.y + a.y);
			}
			return lSum > 0f;
		}

		// Walls of aHeight along the polygon's edges; aOpen leaves out the closing edge, aDoubleSided adds the back faces, aCapped adds the top.
		public static Mesh Extrude(Vector2[] aPolygon, float aHeight, bool aOpen, bool aDoubleSided, bool aCapped)
		{
			List<Vector3> lVerts = new List<Vector3>();
			List<int> lTris = new List<int>();
			int lEdges = aOpen ? aPolygon.Length - 1 : aPolygon.Length;
			for (int i = 0; i < lEdges; i++)
			{
				Vector2 a = aPolygon[i], b = aPolygon[(i + 1) % aPolygon.Length];
				int v = lVerts.Count;
				lVerts.Add(new Vector3(a.x, 0f, a.y)); lVerts.Add(new Vector3(b.x, 0f, b.y));
				lVerts.Add(new Vector3(a.x, aHeight, a.y)); lVerts.Add(new Vector3(b.x, aHeight, b.y));
				lTris.AddRange(new[] { v, v + 2, v + 1, v + 1, v + 2, v + 3 });
				if (aDoubleSided) lTris.AddRange(new[] { v, v + 1, v + 2, v + 1, v + 3, v + 2 });
			}
			if (aCapped)
			{
				int lOffset = lVerts.Count;
				foreach (Vector2 p in aPolygon) lVerts.Add(new Vector3(p.x, aHeight, p.y));
				foreach (int lIndex in Triangulate(aPolygon)) lTris.Add(lOffset + lIndex);
			}
			return Build(lVerts, lTris);
		}

		public static Mesh Surface(Vector2[] aPolygon)
		{
			List<Vector3> lVerts = new List<Vector3>();
			foreach (Vector2 p in aPolygon) lVerts.Add(new Vector3(p.x, 0f, p.y));
			return Build(lVerts, Triangulate(aPolygon));
		}

		private static Mesh Build(List<Vector3> aVerts, List<int> aTris)
		{
			Mesh lMesh = new Mesh();
			lMesh.vertices = aVerts.ToArray();
			lMesh.triangles = aTris.ToArray();
			lMesh.RecalculateNormals();
			lMesh.RecalculateBounds();
			return lMesh;
		}

		// Ear clipping of a simple polygon; triangles face up (+Y).
		private static List<int> Triangulate(Vector2[] aPolygon)
		{
			List<int> lResult = new List<int>();
			List<int> lLeft = new List<int>();
			for (int i = 0; i < aPolygon.Length; i++) lLeft.Add(i);
			if (IsPolygonClockwise(aPolygon)) lLeft.Reverse();
			int lGuard = 0;
			while (lLeft.Count > 2 && lGuard++ < 10000)
			{
				bool lClipped = false;
				for (int i = 0; i < lLeft.Count; i++)
				{
					int i0 = lLeft[(i + lLeft.Count - 1) % lLeft.Count], i1 = lLeft[i], i2 = lLeft[(i + 1) % lLeft.Count];
					Vector2 a = aPolygon[i0], b = aPolygon[i1], c = aPolygon[i2];
					if ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x) <= 0f) continue;
					bool lInside = false;
					foreach (int j in lLeft)
						if (j != i0 && j != i1 && j != i2 && InTriangle(aPolygon[j], a, b, c)) { lInside = true; break; }
					if (lInside) continue;
					lResult.AddRange(new[] { i0, i2, i1 });
					lLeft.RemoveAt(i);
					lClipped = true;
					break;
				}
				if (!lClipped) break;
			}
			return lResult;
		}

		private static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
		{
			float d1 = (p.x - b.x) * (a.y - b.y) - (a.x - b.x) * (p.y - b.y);
			float d2 = (p.x - c.x) * (b.y - c.y) - (b.x - c.x) * (p.y - c.y);
			float d3 = (p.x - a.x) * (c.y - a.y) - (c.x - a.x) * (p.y - a.y);
			return !((d1 < 0 || d2 < 0 || d3 < 0) && (d1 > 0 || d2 > 0 || d3 > 0));
		}
	}

	public class FencedZoneCreator : MonoBehaviour
	{
		public bool m_HaveOpening;
		public List<GameObject> goPoints = new List<GameObject>();
		public float height = 1f;
	}

	public static class DeviceUtil
	{
		public static EDeviceAspectRatio GetDeviceAspectRatio()
		{
			if (Screen.width <= 0 || Screen.height <= 0) return EDeviceAspectRatio.None;
			float lRatio = (float)Mathf.Max(Screen.width, Screen.height) / Mathf.Min(Screen.width, Screen.height);
			EDeviceAspectRatio[] lKinds = { EDeviceAspectRatio.Ratio_4_3, EDeviceAspectRatio.Ratio_3_2, EDeviceAspectRatio.Ratio_16_10, EDeviceAspectRatio.Ratio_16_9 };
			float[] lRatios = { 4f / 3f, 3f / 2f, 16f / 10f, 16f / 9f };
			int lBest = 0;
			for (int i = 1; i < lRatios.Length; i++) if (Mathf.Abs(lRatio - lRatios[i]) < Mathf.Abs(lRatio - lRatios[lBest])) lBest = i;
			return lKinds[lBest];
		}
	}

	// Makes the particle systems below it live for a given duration.
	public class ParticleLifetimeOverDuration : MonoBehaviour
	{
		public void SetLifeTimeDuration(float aDuration)
		{
			foreach (ParticleSystem lSystem in GetComponentsInChildren<ParticleSystem>())
			{
				lSystem.duration = aDuration;
				lSystem.startLifetime = aDuration;
			}
		}
	}

	public class SimpleLookat : MonoBehaviour
	{
		public GameObject target;

		private void LateUpdate()
		{
			if (target != null) transform.LookAt(target.transform);
		}
	}

	// Plays a looping animation of colour gradients over m_Duration seconds; Value is the current normalized time.
	public class AnimateProperty : MonoBehaviour
	{
		public Gradient[] colorValue = new Gradient[0];
		public float m_Duration = 1f;
		public float Value { get; private set; }
		private bool mPaused;

		public void Pause() { mPaused = true; }
		public void Resume() { mPaused = false; }
		public void PlayAt(float aNormalizedTime) { Value = aNormalizedTime - (float)Math.Floor(aNormalizedTime); mPaused = false; }

		private void Update()
		{
			if (!mPaused && m_Duration > 0f) { Value += Time.deltaTime / m_Duration; Value -= (float)Math.Floor(Value); }
		}
	}

	// The background shown while the expansion files are checked.
	public class ObbBackground : MonoBehaviour
	{
		public static ObbBackground Instance { get; private set; }
		private void Awake() { Instance = this; }
		public void Remove() { Destroy(gameObject); Instance = null; }
	}

	public static class ConsolePlusScreen
	{
		public static void ActivateDebuggerDevice(bool aActivate, bool aLogOnDevice)
		{
			UnityEngine.Debug.Log("ConsolePlusScreen: debugger " + (aActivate ? "on" : "off"));
		}
	}

	public static class HTTPRequestUtil
	{
		public const int STREAM_FRAGMENT_SIZE = 1024 * 1024;

		public static HTTPRequest CreateStreamingDownloadHTTPRequest(string aUrl, OnRequestFinishedDelegate aOnStreaming, OnDownloadProgressDelegate aOnProgress)
		{
			HTTPRequest lRequest = new HTTPRequest(new Uri(aUrl), aOnStreaming);
			lRequest.StreamFragmentSize = STREAM_FRAGMENT_SIZE;
			lRequest.DisableCache = true;
			lRequest.OnProgress = aOnProgress;
			return lRequest;
		}
	}

	// Sprites made from textures under Resources, shared and counted by path.
	public class SpriteResourcesManager : MonoSingleton<SpriteResourcesManager>
	{
		private class Entry { public Sprite m_Sprite; public int m_Count; }
		private readonly Dictionary<string, Entry> mEntries = new Dictionary<string, Entry>();

		public Sprite AddTextureReference(string aPath)
		{
			Entry lEntry;
			if (!mEntries.TryGetValue(aPath, out lEntry))
			{
				Texture2D lTexture = Resources.Load(aPath, typeof(Texture2D)) as Texture2D;
				if (lTexture == null)
				{
					UnityEngine.Debug.LogWarning("SpriteResourcesManager: texture not found: " + aPath);
					return null;
				}
				Sprite lSprite = Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f));
				lSprite.name = lTexture.name;
				mEntries[aPath] = lEntry = new Entry { m_Sprite = lSprite };
			}
			lEntry.m_Count++;
			return lEntry.m_Sprite;
		}

		public void DeleteReference(string aPath)
		{
			Entry lEntry;
			if (!mEntries.TryGetValue(aPath, out lEntry) || --lEntry.m_Count > 0) return;
			mEntries.Remove(aPath);
			Texture2D lTexture = lEntry.m_Sprite != null ? lEntry.m_Sprite.texture : null;
			Destroy(lEntry.m_Sprite);
			if (lTexture != null) Resources.UnloadAsset(lTexture);
		}
	}
}
