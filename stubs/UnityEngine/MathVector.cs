// Stand-in for the Unity engine (UnityEngine): Vector2, Vector3, Vector4 and Space.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	[Serializable]
	public struct Vector2
	{
		public float x, y;
		public Vector2(float aX, float aY) { x = aX; y = aY; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public float this[int i] { get { return i == 0 ? x : i == 1 ? y : throw new IndexOutOfRangeException(); } set { if (i == 0) x = value; else if (i == 1) y = value; else throw new IndexOutOfRangeException(); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { Vector2 v = this; v.Normalize(); return v; } }
		public void Normalize() { float m = magnitude; if (m > 1E-05f) this = this / m; else this = zero; }
		public void Set(float aX, float aY) { x = aX; y = aY; }

		public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		/// <summary>
		/// A zero vector normalizes to zero here, so the angle comes out as 90 degrees, while Unity
		/// returns 0 when either vector is near zero.
		/// </summary>
		public static float Angle(Vector2 a, Vector2 b) { return (float)Math.Acos(Mathf.Clamp(Dot(a.normalized, b.normalized), -1f, 1f)) * Mathf.Rad2Deg; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
		public override bool Equals(object o) { return o is Vector2 && x.Equals(((Vector2)o).x) && y.Equals(((Vector2)o).y); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
	}

	[Serializable]
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float aX, float aY, float aZ) { x = aX; y = aY; z = aZ; }
		public Vector3(float aX, float aY) { x = aX; y = aY; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float this[int i]
		{
			get { switch (i) { case 0: return x; case 1: return y; case 2: return z; default: throw new IndexOutOfRangeException(); } }
			set { switch (i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException(); } }
		}
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { return Normalize(this); } }
		public void Normalize() { this = Normalize(this); }
		public void Set(float aX, float aY, float aZ) { x = aX; y = aY; z = aZ; }

		public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1E-05f ? v / m : zero; }
		public static float SqrMagnitude(Vector3 v) { return v.sqrMagnitude; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		/// <summary>
		/// A zero vector normalizes to zero here, so the angle comes out as 90 degrees, while Unity
		/// returns 0 when either vector is near zero.
		/// </summary>
		public static float Angle(Vector3 a, Vector3 b) { return (float)Math.Acos(Mathf.Clamp(Dot(a.normalized, b.normalized), -1f, 1f)) * Mathf.Rad2Deg; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return LerpUnclamped(a, b, Mathf.Clamp01(t)); }
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
		public static Vector3 MoveTowards(Vector3 a, Vector3 b, float aMaxDelta)
		{
			Vector3 d = b - a; float m = d.magnitude;
			return m <= aMaxDelta || m == 0f ? b : a + d / m * aMaxDelta;
		}

		// Directions are rotated along the great circle, lengths are interpolated linearly (as Unity does).
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float la = a.magnitude, lb = b.magnitude;
			if (la < 1E-05f || lb < 1E-05f) return Lerp(a, b, t);
			return RotateDir(a / la, b / lb, Angle(a, b) * Mathf.Deg2Rad * t) * (la + (lb - la) * t);
		}

		public static Vector3 RotateTowards(Vector3 aCurrent, Vector3 aTarget, float aMaxRadiansDelta, float aMaxMagnitudeDelta)
		{
			float la = aCurrent.magnitude, lb = aTarget.magnitude;
			if (la < 1E-05f || lb < 1E-05f) return MoveTowards(aCurrent, aTarget, aMaxMagnitudeDelta);
			float angle = Angle(aCurrent, aTarget) * Mathf.Deg2Rad;
			float len = Mathf.MoveTowards(la, lb, aMaxMagnitudeDelta);
			return RotateDir(aCurrent / la, aTarget / lb, Math.Min(angle, aMaxRadiansDelta)) * len;
		}

		// Rotates unit vector a towards unit vector b by aRad radians in their common plane.
		static Vector3 RotateDir(Vector3 a, Vector3 b, float aRad)
		{
			Vector3 axis = Cross(a, b);
			if (axis.sqrMagnitude < 1E-12f)
			{
				if (Dot(a, b) > 0f) return a;
				axis = Cross(a, Math.Abs(a.x) < 0.9f ? right : up);
			}
			return Quaternion.AngleAxis(aRad * Mathf.Rad2Deg, axis) * a;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 && x.Equals(((Vector3)o).x) && y.Equals(((Vector3)o).y) && z.Equals(((Vector3)o).z); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	[Serializable]
	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float aX, float aY, float aZ, float aW) { x = aX; y = aY; z = aZ; w = aW; }
		public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }
		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0f); }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
		public static bool operator ==(Vector4 a, Vector4 b) { float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z, dw = a.w - b.w; return dx * dx + dy * dy + dz * dz + dw * dw < 9.99999944E-11f; }
		public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }
		/// <summary>
		/// Equals here uses the same tolerance as ==, while Unity's Vector4.Equals compares the
		/// four components exactly.
		/// </summary>
		public override bool Equals(object o) { return o is Vector4 && this == (Vector4)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}
