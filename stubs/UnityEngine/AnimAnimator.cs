// Stand-in for the Unity engine (UnityEngine): Animator, Animation and their clips and states (state only: nothing is animated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length, frameRate = 60f;
		public WrapMode wrapMode;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationEvent
	{
		public string functionName, stringParameter;
		public int intParameter;
		public float floatParameter, time;
	}

	public struct AnimatorStateInfo
	{
		internal string mName;
		internal float mLength, mNormalizedTime;
		internal bool mLoop;
		public float normalizedTime { get { return mNormalizedTime; } }
		public float length { get { return mLength; } }
		public bool loop { get { return mLoop; } }
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip;
		public float weight;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
		readonly Dictionary<int, string> mStates = new Dictionary<int, string>();
		public float speed = 1f;
		public AnimatorUpdateMode updateMode;

		/// <summary>
		/// A trigger stays set until ResetTrigger; Unity clears it once a transition uses it.
		/// </summary>
		public void SetTrigger(string aName) { mParameters[aName] = true; }
		public void ResetTrigger(string aName) { mParameters[aName] = false; }
		public void SetBool(string aName, bool aValue) { mParameters[aName] = aValue; }
		public bool GetBool(string aName) { object v; return mParameters.TryGetValue(aName, out v) && v is bool && (bool)v; }
		public void SetInteger(string aName, int aValue) { mParameters[aName] = aValue; }
		public void SetFloat(string aName, float aValue) { mParameters[aName] = aValue; }
		public float GetFloat(string aName) { object v; return mParameters.TryGetValue(aName, out v) && v is float ? (float)v : 0f; }

		public void Play(string aStateName, int aLayer = -1, float aNormalizedTime = float.NegativeInfinity)
		{
			// Layer -1 records on layer 0, where Unity picks the first layer with a state of that
			// name.
			mStates[Math.Max(aLayer, 0)] = aStateName;
		}
		public void StopPlayback() { }
		/// <summary>
		/// Always false here; Unity reports whether the layer is mid-transition.
		/// </summary>
		public bool IsInTransition(int aLayer) { return false; }

		// The state last played on the layer; its clip is unknown, so it has no length and has run through once.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int aLayer)
		{
			string s; mStates.TryGetValue(aLayer, out s);
			return new AnimatorStateInfo { mName = s, mNormalizedTime = s != null ? 1f : 0f };
		}
		/// <summary>
		/// Always empty here; Unity lists the clips playing on the layer.
		/// </summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int aLayer) { return new AnimatorClipInfo[0]; }
	}

	public class AnimationState
	{
		internal float mStart;
		internal bool mPlaying;
		public string name;
		public AnimationClip clip;
		public float speed = 1f, weight = 1f;
		public bool enabled;
		public WrapMode wrapMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		// Seconds since the state was played, at its speed.
		public float time { get { return mPlaying ? (Time.time - mStart) * speed : 0f; } set { mStart = Time.time - (speed != 0f ? value / speed : 0f); } }
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		internal bool Running { get { return mPlaying && (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever || time < length); } }
	}

	// Plays a state until its clip's length has run out (at once when the clip is unknown), or forever if it loops.
	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		AnimationClip[] m_Animations = new AnimationClip[0];
		public WrapMode wrapMode;
		List<AnimationState> mStateList;

		// One state per clip of m_Animations; a state asked for by another name is made with no clip.
		List<AnimationState> mStates
		{
			get
			{
				if (mStateList == null)
				{
					mStateList = new List<AnimationState>();
					foreach (AnimationClip c in m_Animations) if (c != null) AddClip(c, c.name);
				}
				return mStateList;
			}
		}

		public AnimationState this[string aName]
		{
			get
			{
				AnimationState s = mStates.Find(x => x.name == aName);
				// Unity gives null for an unknown name; this stub adds a clipless state instead.
				if (s == null) mStates.Add(s = new AnimationState { name = aName, clip = clip != null && clip.name == aName ? clip : null, wrapMode = wrapMode });
				return s;
			}
		}
		public void AddClip(AnimationClip aClip, string aName) { AnimationState s = this[aName]; s.clip = aClip; s.wrapMode = aClip.wrapMode != WrapMode.Default ? aClip.wrapMode : wrapMode; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string aName)
		{
			foreach (AnimationState o in mStates) { o.mPlaying = false; o.enabled = false; }
			AnimationState s = this[aName];
			s.mPlaying = s.enabled = true; s.mStart = Time.time;
			// True even for an unknown name, for which Unity returns false.
			return true;
		}
		public void Stop() { foreach (AnimationState s in mStates) s.mPlaying = s.enabled = false; }
		public void Stop(string aName) { AnimationState s = mStates.Find(x => x.name == aName); if (s != null) s.mPlaying = s.enabled = false; }
		public bool IsPlaying(string aName) { AnimationState s = mStates.Find(x => x.name == aName); return s != null && s.Running; }
		public bool isPlaying { get { return mStates.Exists(s => s.Running); } }
		public IEnumerator GetEnumerator() { return mStates.ToArray().GetEnumerator(); }
	}
}
