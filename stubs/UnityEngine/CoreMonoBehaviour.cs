// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (messages by reflection, coroutines) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		#region Messages
		internal sealed class Messages { public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnLevelWasLoaded, OnApplicationPause, OnApplicationFocus, OnApplicationQuit; }
		static readonly Dictionary<Type, Messages> sMessages = new Dictionary<Type, Messages>();
		static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> sStartPending = new List<MonoBehaviour>();

		internal bool mAwoken, mStarted, mEnableSent;
		Messages mMessages;
		internal Messages Msg { get { return mMessages ?? (mMessages = GetMessages(GetType())); } }

		// Finds a method the way Unity does: any access level, most derived first.
		internal static MethodInfo FindMethod(Type aType, string aName, int aArgCount)
		{
			string lKey = aType.AssemblyQualifiedName + ":" + aName + ":" + aArgCount;
			MethodInfo m;
			if (sMethods.TryGetValue(lKey, out m)) return m;
			for (Type b = aType; m == null && b != null && b != typeof(MonoBehaviour) && b != typeof(ScriptableObject) && b != typeof(object); b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == aName && x.GetParameters().Length == aArgCount && !x.IsGenericMethodDefinition);
			return sMethods[lKey] = m;
		}
		internal static Messages GetMessages(Type t)
		{
			Messages m;
			if (sMessages.TryGetValue(t, out m)) return m;
			m = new Messages
			{
				Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), OnDisable = FindMethod(t, "OnDisable", 0),
				Start = FindMethod(t, "Start", 0), Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0),
				FixedUpdate = FindMethod(t, "FixedUpdate", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnLevelWasLoaded = FindMethod(t, "OnLevelWasLoaded", 1),
				OnApplicationPause = FindMethod(t, "OnApplicationPause", 1), OnApplicationFocus = FindMethod(t, "OnApplicationFocus", 1), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0)
			};
			return sMessages[t] = m;
		}
		// Calls a message; an exception is logged (as Unity does) and the loop goes on. A returned IEnumerator runs as a coroutine.
		internal static object Call(Object aTarget, MethodInfo aMethod, object[] aArgs = null)
		{
			if (aMethod == null) return null;
			try
			{
				object r = aMethod.Invoke(aTarget, aArgs);
				if (r is IEnumerator e && aTarget is MonoBehaviour mb && aMethod.ReturnType == typeof(IEnumerator)) mb.StartCoroutine(e);
				return r;
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, aTarget); }
			catch (Exception ex) { Debug.LogException(ex, aTarget); }
			return null;
		}

		internal override void OnActivated()
		{
			if (!mAwoken)
			{
				mAwoken = true;
				Call(this, Msg.Awake);
				if (mDestroyed || !mGameObject.activeInHierarchy) return;
			}
			if (mEnabled) OnEnabledChanged(true);
		}
		internal override void OnDeactivated()
		{
			OnEnabledChanged(false);
			StopAllCoroutines();
		}
		internal override void OnEnabledChanged(bool aEnabled)
		{
			if (!mAwoken || mEnableSent == aEnabled) return;
			mEnableSent = aEnabled;
			if (aEnabled)
			{
				if (!mStarted && !sStartPending.Contains(this)) sStartPending.Add(this);
				Call(this, Msg.OnEnable);
			}
			else Call(this, Msg.OnDisable);
		}
		internal override void DestroyComponent()
		{
			StopAllCoroutines();
			if (mAwoken) Call(this, Msg.OnDestroy);
			MarkDestroyed();
		}
		#endregion

		#region Coroutines
		internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator aRoutine) { return StartCoroutine(aRoutine, null); }
		Coroutine StartCoroutine(IEnumerator aRoutine, string aMethod)
		{
			if (aRoutine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mDestroyed || !mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { mOwner = this, mRoot = aRoutine, mMethod = aMethod };
			c.mStack.Add(aRoutine);
			mCoroutines.Add(c);
			Coroutine.sRunning.Add(c);
			c.Step();
			return c;
		}
		public Coroutine StartCoroutine(string aMethod, object aValue = null)
		{
			MethodInfo m = FindMethod(GetType(), aMethod, 1) ?? FindMethod(GetType(), aMethod, 0);
			if (m == null) { Debug.LogError("Coroutine '" + aMethod + "' couldn't be started!"); return null; }
			IEnumerator e;
			try { e = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { aValue } : null) as IEnumerator; }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException, this); return null; }
			return StartCoroutine(e, aMethod);
		}
		public void StopCoroutine(IEnumerator aRoutine) { foreach (Coroutine c in mCoroutines.ToArray()) if (c.mRoot == aRoutine) c.Stop(); }
		public void StopCoroutine(Coroutine aRoutine) { if (aRoutine != null && aRoutine.mOwner == this) aRoutine.Stop(); }
		public void StopCoroutine(string aMethod) { foreach (Coroutine c in mCoroutines.ToArray()) if (c.mMethod == aMethod) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in mCoroutines.ToArray()) c.Stop(); }
		#endregion
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float mSeconds; public WaitForSeconds(float aSeconds) { mSeconds = aSeconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;
		public bool isDone { get { return mDone; } }
		public float progress { get { return mDone ? 1f : 0f; } }
		public int priority;
	}

	// A running coroutine: a stack of enumerators (nested yields) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Coroutine, Async }
		internal static readonly List<Coroutine> sRunning = new List<Coroutine>();
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoot;
		internal string mMethod;
		internal readonly List<IEnumerator> mStack = new List<IEnumerator>();
		internal Wait mWait;
		internal float mUntil;
		internal AsyncOperation mAsync;
		internal int mFrame;
		internal bool mDone;
		internal List<Coroutine> mWaiters;

		internal Coroutine() { }

		internal void Step()
		{
			mFrame = Time.frameCount;
			while (!mDone)
			{
				if (mOwner.mDestroyed) { Stop(); return; }
				IEnumerator e = mStack[mStack.Count - 1];
				bool lMore;
				try { lMore = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex, mOwner); Stop(); return; }
				if (mDone) return;
				if (!lMore)
				{
					mStack.RemoveAt(mStack.Count - 1);
					if (mStack.Count == 0) { Finish(); return; }
					continue;
				}
				object y = e.Current;
				mWait = Wait.Frame;
				if (y is WaitForSeconds w) { mWait = Wait.Seconds; mUntil = Time.time + w.mSeconds; }
				else if (y is WaitForFixedUpdate) mWait = Wait.Fixed;
				else if (y is WaitForEndOfFrame) mWait = Wait.EndOfFrame;
				else if (y is Coroutine c)
				{
					if (c.mDone) continue;
					(c.mWaiters ?? (c.mWaiters = new List<Coroutine>())).Add(this);
					mWait = Wait.Coroutine;
				}
				else if (y is AsyncOperation a) { if (a.isDone) continue; mWait = Wait.Async; mAsync = a; }
				else if (y is IEnumerator n) { mStack.Add(n); continue; }
				return;
			}
		}

		void Finish()
		{
			Stop();
			if (mWaiters != null) foreach (Coroutine c in mWaiters) if (!c.mDone && c.mWait == Wait.Coroutine) c.Step();
		}
		internal void Stop()
		{
			if (mDone) return;
			mDone = true;
			mOwner.mCoroutines.Remove(this);
			sRunning.Remove(this);
		}

		// Resumes the coroutines waiting for aPhase (Frame covers null, seconds and async operations).
		internal static void Run(Wait aPhase)
		{
			foreach (Coroutine c in sRunning.ToArray())
			{
				if (c.mDone) continue;
				bool lReady;
				switch (c.mWait)
				{
					case Wait.Frame: lReady = aPhase == Wait.Frame && c.mFrame != Time.frameCount; break;
					case Wait.Seconds: lReady = aPhase == Wait.Frame && c.mFrame != Time.frameCount && Time.time >= c.mUntil; break;
					case Wait.Async: lReady = aPhase == Wait.Frame && c.mAsync.isDone; break;
					default: lReady = c.mWait == aPhase; break;
				}
				if (lReady) c.Step();
			}
		}
	}
}
