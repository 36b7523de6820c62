// Stand-in for the Unity engine (UnityEngine.Events): UnityAction and UnityEvent with runtime and persistent (serialised) listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public enum PersistentListenerMode { EventDefined = 0, Void = 1, Object = 2, Int = 3, Float = 4, String = 5, Bool = 6 }

	// A listener saved with the object (how prefabs wire buttons): the method m_MethodName of m_Target, given the event's
	// own arguments (EventDefined) or none (Void) or the one argument of the matching field.
	[Serializable]
	public class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
		public PersistentListenerMode m_Mode;
		public Object m_ObjectArgument;
		public int m_IntArgument;
		public bool m_BoolArgument;

		internal void Invoke(object[] aEventArgs)
		{
			if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
			const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			foreach (MethodInfo m in m_Target.GetType().GetMethods(kFlags))
			{
				if (m.Name != m_MethodName) continue;
				object[] args = Arguments(m.GetParameters(), aEventArgs);
				if (args != null) { UnityEventBase.Call(() => m.Invoke(m.IsStatic ? null : m_Target, args)); return; }
			}
			Debug.LogError("UnityEvent: no method " + m_MethodName + " on " + m_Target);
		}

		object[] Arguments(ParameterInfo[] p, object[] aEventArgs)
		{
			bool eventDefined = m_Mode == PersistentListenerMode.EventDefined && aEventArgs.Length > 0;
			if (eventDefined || (m_Mode == PersistentListenerMode.EventDefined && p.Length == 0))
			{
				if (p.Length != aEventArgs.Length) return null;
				for (int i = 0; i < p.Length; i++)
					if (aEventArgs[i] != null ? !p[i].ParameterType.IsInstanceOfType(aEventArgs[i]) : p[i].ParameterType.IsValueType) return null;
				return aEventArgs;
			}
			if (m_Mode == PersistentListenerMode.Void) return p.Length == 0 ? new object[0] : null;
			if (p.Length != 1) return null;
			Type t = p[0].ParameterType;
			if (t == typeof(int)) return new object[] { m_IntArgument };
			if (t == typeof(bool)) return new object[] { m_BoolArgument };
			if (typeof(Object).IsAssignableFrom(t) && (m_ObjectArgument == null || t.IsInstanceOfType(m_ObjectArgument))) return new object[] { m_ObjectArgument };
			return null;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		public List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> mRuntime;
		List<Delegate> mListeners { get { return mRuntime ?? (mRuntime = new List<Delegate>()); } }


		// Calls through reflection, letting the listener's own exception through as Unity does.
		internal static void Call(Func<object> aCall)
		{
			try { aCall(); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		protected void Add(Delegate d) { if (d != null) mListeners.Add(d); }
		protected void Remove(Delegate d) { int i = mListeners.LastIndexOf(d); if (i >= 0) mListeners.RemoveAt(i); }

		// Persistent listeners first, then the ones added at run time (a copy: listeners may change the list).
		protected void InvokeAll(object[] aArgs)
		{
			foreach (PersistentCall c in m_PersistentCalls.ToArray()) c.Invoke(aArgs);
			foreach (Delegate d in mListeners.ToArray()) Call(() => d.DynamicInvoke(aArgs));
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction aCall) { Add(aCall); }
		public void RemoveListener(UnityAction aCall) { Remove(aCall); }
		public void Invoke() { InvokeAll(new object[0]); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> aCall) { Add(aCall); }
		public void RemoveListener(UnityAction<T0> aCall) { Remove(aCall); }
		public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
	}
}
