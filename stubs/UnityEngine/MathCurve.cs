// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe (Hermite evaluation of the keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float aTime, float aValue) : this(aTime, aValue, 0f, 0f) { }
		public Keyframe(float aTime, float aValue, float aInTangent, float aOutTangent) { time = aTime; value = aValue; inTangent = aInTangent; outTangent = aOutTangent; }
	}

	// Serialised as m_Curve (the keys); outside the keys the curve keeps its end values (clamp).
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] m_Curve = new Keyframe[0];

		public AnimationCurve(params Keyframe[] aKeys) { keys = aKeys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set { List<Keyframe> l = new List<Keyframe>(value ?? new Keyframe[0]); l.Sort((a, b) => a.time.CompareTo(b.time)); m_Curve = l.ToArray(); }
		}
		public int length { get { return m_Curve.Length; } }
		public Keyframe this[int i] { get { return m_Curve[i]; } }

		public float Evaluate(float t)
		{
			Keyframe[] k = m_Curve;
			if (k.Length == 0) return 0f;
			if (t <= k[0].time) return k[0].value;
			if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < t) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
		}

		public static AnimationCurve EaseInOut(float aTimeStart, float aValueStart, float aTimeEnd, float aValueEnd)
		{
			return new AnimationCurve(new Keyframe(aTimeStart, aValueStart), new Keyframe(aTimeEnd, aValueEnd));
		}
	}
}
