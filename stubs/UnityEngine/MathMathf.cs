// Stand-in for the Unity engine (UnityEngine): Mathf.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		/// <summary>
		/// Fixed at float.Epsilon here, while Unity uses the smallest normal float instead on
		/// platforms that flush denormals to zero.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(params float[] v) { if (v.Length == 0) return 0f; float m = v[0]; foreach (float f in v) if (f < m) m = f; return m; }
		public static int Min(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (int f in v) if (f < m) m = f; return m; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Max(params float[] v) { if (v.Length == 0) return 0f; float m = v[0]; foreach (float f in v) if (f > m) m = f; return m; }
		public static int Max(params int[] v) { if (v.Length == 0) return 0; int m = v[0]; foreach (int f in v) if (f > m) m = f; return m; }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp(float v, float aMin, float aMax) { return v < aMin ? aMin : v > aMax ? aMax : v; }
		public static int Clamp(int v, int aMin, int aMax) { return v < aMin ? aMin : v > aMax ? aMax : v; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
		public static float MoveTowards(float aCurrent, float aTarget, float aMaxDelta) { return Math.Abs(aTarget - aCurrent) <= aMaxDelta ? aTarget : aCurrent + Sign(aTarget - aCurrent) * aMaxDelta; }
	}
}
