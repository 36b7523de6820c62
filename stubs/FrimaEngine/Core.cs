// Stand-in for the maker's engine library (FrimaEngine): singletons, behaviours, typed coroutines, logging, extensions.
global using Debug = UnityEngine.Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T mInstance;
		private bool mInitDone;

		public static bool IsInstantiated { get { return (UnityEngine.Object)mInstance != null; } }

		public static T Instance
		{
			get
			{
				if ((UnityEngine.Object)mInstance == null)
				{
					T lFound = (T)UnityEngine.Object.FindObjectOfType(typeof(T));
					if ((UnityEngine.Object)lFound == null)
					{
						// Made here, it belongs to no scene: it lives for the whole run.
						GameObject lGO = new GameObject(typeof(T).Name);
						UnityEngine.Object.DontDestroyOnLoad(lGO);
						lFound = lGO.AddComponent<T>();
					}
					Register(lFound);
				}
				return mInstance;
			}
		}

		public static T InstanceOrCreate { get { return Instance; } }

		private static void Register(T aInstance)
		{
			if ((UnityEngine.Object)mInstance == aInstance) return;
			mInstance = aInstance;
			// The launcher scene's managers (held before any level loads) are kept for the run; one that a later scene holds dies with it.
			if (Application.loadedLevelName == string.Empty) UnityEngine.Object.DontDestroyOnLoad(aInstance.transform.root.gameObject);
			MonoSingleton<T> lSingleton = aInstance as MonoSingleton<T>;
			if (lSingleton != null && !lSingleton.mInitDone)
			{
				lSingleton.mInitDone = true;
				lSingleton.Init();
			}
		}

		protected virtual void Awake()
		{
			if ((UnityEngine.Object)mInstance == null) Register(this as T);
		}

		protected virtual void Init() { }

		protected virtual void OnDestroy()
		{
			if ((UnityEngine.Object)mInstance == this) mInstance = null;
		}
	}

	public class UnityBehaviour : MonoBehaviour
	{
		protected virtual void OnDestroy() { }
	}

	public interface IPoolableObject
	{
		void OnEnterPool();
		void OnExitPool();
	}

	// A coroutine whose last yielded value of type T is kept in Value; yielding it waits for its end.
	public class Coroutine<T> : CustomYieldInstruction
	{
		public T Value;
		public Coroutine coroutine;
		private bool mDone;

		public override bool keepWaiting { get { return !mDone; } }

		public Coroutine(MonoBehaviour aOwner, IEnumerator aRoutine)
		{
			coroutine = aOwner.StartCoroutine(Run(aRoutine));
		}

		private IEnumerator Run(IEnumerator aRoutine)
		{
			while (true)
			{
				try
				{
					if (!aRoutine.MoveNext()) break;
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
					break;
				}
				object lCurrent = aRoutine.Current;
				if (lCurrent is T)
				{
					Value = (T)lCurrent;
					yield return null;
				}
				else
				{
					yield return lCurrent;
				}
			}
			mDone = true;
		}
	}

	// Runs coroutines for the library's plain objects (RData loading, ...).
	public class EngineRunner : MonoSingleton<EngineRunner> { }

	public static class EngineExtensions
	{
		public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour aOwner, IEnumerator aRoutine)
		{
			return new Coroutine<T>(aOwner, aRoutine);
		}

		public static Coroutine StartCoroutineAdvanced(this MonoBehaviour aOwner, IEnumerator aRoutine)
		{
			return aOwner.StartCoroutine(aRoutine);
		}

		public static void SetLayerOnChildren(this GameObject aGO, int aLayer, bool aIncludeInactive)
		{
			aGO.layer = aLayer;
			foreach (Transform lChild in aGO.transform)
			{
				if (aIncludeInactive || lChild.gameObject.activeSelf) lChild.gameObject.SetLayerOnChildren(aLayer, aIncludeInactive);
			}
		}

		public static void ChangeParent(this GameObject aGO, GameObject aParent, bool aKeepLocal)
		{
			aGO.transform.SetParent(aParent != null ? aParent.transform : null, !aKeepLocal);
		}

		public static void Destroy(this UnityEngine.Object aObject)
		{
			if (aObject != null) UnityEngine.Object.Destroy(aObject);
		}

		public static bool LayerBelongsToLayerMask(this int aLayer, int aLayerMask)
		{
			return (aLayerMask & (1 << aLayer)) != 0;
		}
	}

	public static class Debug
	{
		private static readonly Dictionary<Type, LogWrapper> mLoggers = new Dictionary<Type, LogWrapper>();

		public static void Log(object aMessage) { UnityEngine.Debug.Log(aMessage); }
		public static void Log(object aMessage, UnityEngine.Object aContext) { UnityEngine.Debug.Log(aMessage, aContext); }
		public static void LogWarning(object aMessage) { UnityEngine.Debug.LogWarning(aMessage); }
		public static void LogError(object aMessage) { UnityEngine.Debug.LogError(aMessage); }
		public static void LogError(object aMessage, UnityEngine.Object aContext) { UnityEngine.Debug.LogError(aMessage, aContext); }

		public static LogWrapper GetLogger(Type aType)
		{
			LogWrapper lLog;
			if (!mLoggers.TryGetValue(aType, out lLog)) mLoggers[aType] = lLog = new LogWrapper(aType.Name);
			return lLog;
		}
	}

	// A named logger writing through UnityEngine.Debug.
	public class LogWrapper
	{
		private readonly string mName;
		public LogWrapper(string aName) { mName = aName; }

		private void Write(string aLevel, object aMessage, UnityEngine.Object aContext, Exception aException)
		{
			string lText = "[" + mName + "] " + aLevel + ": " + aMessage + (aException != null ? "\n" + aException : "");
			if (aLevel == "ERROR" || aLevel == "FATAL") UnityEngine.Debug.LogError(lText, aContext);
			else if (aLevel == "WARN") UnityEngine.Debug.LogWarning(lText, aContext);
			else UnityEngine.Debug.Log(lText, aContext);
		}

		public void Debug(object aMessage, Exception aException = null) { Write("DEBUG", aMessage, null, aException); }
		public void Debug(object aMessage, UnityEngine.Object aContext, Exception aException = null) { Write("DEBUG", aMessage, aContext, aException); }
		public void DebugFormat(string aFormat, params object[] aArgs) { Write("DEBUG", string.Format(aFormat, aArgs), null, null); }
		public void DebugFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs) { Write("DEBUG", string.Format(aProvider, aFormat, aArgs), null, null); }
		public void Info(object aMessage, Exception aException = null) { Write("INFO", aMessage, null, aException); }
		public void Info(object aMessage, UnityEngine.Object aContext, Exception aException = null) { Write("INFO", aMessage, aContext, aException); }
		public void InfoFormat(string aFormat, params object[] aArgs) { Write("INFO", string.Format(aFormat, aArgs), null, null); }
		public void InfoFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs) { Write("INFO", string.Format(aProvider, aFormat, aArgs), null, null); }
		public void Warn(object aMessage, Exception aException = null) { Write("WARN", aMessage, null, aException); }
		public void Warn(object aMessage, UnityEngine.Object aContext, Exception aException = null) { Write("WARN", aMessage, aContext, aException); }
		public void WarnFormat(string aFormat, params object[] aArgs) { Write("WARN", string.Format(aFormat, aArgs), null, null); }
		public void WarnFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs) { Write("WARN", string.Format(aProvider, aFormat, aArgs), null, null); }
		public void Error(object aMessage, Exception aException = null) { Write("ERROR", aMessage, null, aException); }
		public void Error(object aMessage, UnityEngine.Object aContext, Exception aException = null) { Write("ERROR", aMessage, aContext, aException); }
		public void ErrorFormat(string aFormat, params object[] aArgs) { Write("ERROR", string.Format(aFormat, aArgs), null, null); }
		public void ErrorFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs) { Write("ERROR", string.Format(aProvider, aFormat, aArgs), null, null); }
		public void Fatal(object aMessage, Exception aException = null) { Write("FATAL", aMessage, null, aException); }
		public void Fatal(object aMessage, UnityEngine.Object aContext, Exception aException = null) { Write("FATAL", aMessage, aContext, aException); }
		public void FatalFormat(string aFormat, params object[] aArgs) { Write("FATAL", string.Format(aFormat, aArgs), null, null); }
		public void FatalFormat(IFormatProvider aProvider, string aFormat, params object[] aArgs) { Write("FATAL", string.Format(aProvider, aFormat, aArgs), null, null); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class FrimaManagerAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
	public class FrimaTipAttribute : Attribute
	{
		public string m_Tip;
		public FrimaTipAttribute(string aTip) { m_Tip = aTip; }
	}
}

namespace FrimaEngine.Helpers { }
namespace FrimaEngine.EnumMapper { }
