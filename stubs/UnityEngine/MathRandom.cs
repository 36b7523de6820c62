// Stand-in for the Unity engine (UnityEngine): Random (seedable) and LayerMask (with the project's layer names).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random mRng = new System.Random();
		static readonly object mLock = new object();

		public static void InitState(int aSeed) { lock (mLock) mRng = new System.Random(aSeed); }

		// In [0, 1], both ends included.
		public static float value { get { lock (mLock) return (float)(mRng.Next() / (double)(int.MaxValue - 1)); } }

		// Both ends included.
		public static float Range(float aMin, float aMax) { return aMin + (aMax - aMin) * value; }

		// aMax excluded; aMin when both are equal; in (aMax, aMin] when aMax < aMin.
		public static int Range(int aMin, int aMax)
		{
			lock (mLock)
			{
				if (aMin < aMax) return (int)(aMin + (long)(mRng.NextDouble() * ((long)aMax - aMin)));
				if (aMin > aMax) return (int)(aMin - (long)(mRng.NextDouble() * ((long)aMin - aMax)));
				return aMin;
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
		}
		public static Vector2 insideUnitCircle
		{
			get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
		}
	}

	[Serializable]
	public struct LayerMask
	{
		public int m_Mask;

		// Unity's built-in layers and the project's own (bit numbers of LayerMaskConstants).
		static readonly string[] mNames = new string[32];
		static LayerMask()
		{
			string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Transition", "Mapchunk", "Ground", "CombatFocus",
				"CombatCube", "Fortrex", "Rock", "Knight", "Enemy", "CrowdControlledCharacter", "Projectile", "Loot", "ArenaLimit", "HitDetection", "RaycastDetection",
				"TouchPointCube", "WorldMapObstacle", "IgnoredColliders", "Video", "Vegetation", "FxColliders", "PowerHudCol", "GroundNegator", null };
			Array.Copy(names, mNames, 32);
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_Mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }

		public static int NameToLayer(string aName) { return aName == null ? -1 : Array.IndexOf(mNames, aName); }
	}
}
