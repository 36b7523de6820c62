// Stand-in for the Flurry analytics plug-in (namespace Analytics): IAnalytics, Flurry, LogLevel and the plug-in's MonoSingleton<T>.
// Flurry sends nothing; it records the session and every event (Flurry.Instance.Events, Flurry.Instance.SessionApiKey, ...) for tests.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
	public enum LogLevel { None = 0, CriticalOnly = 1, Debug = 2, All = 4 }

	public interface IAnalytics
	{
		void StartSession(string apiKeyIOS, string apiKeyAndroid);
		void SetLogLevel(LogLevel level);
		void LogAppVersion(string version);
		void LogEvent(string eventName);
		void LogEvent(string eventName, Dictionary<string, string> parameters);
		void BeginLogEvent(string eventName);
		void BeginLogEvent(string eventName, Dictionary<string, string> parameters);
		void EndLogEvent(string eventName);
		void EndLogEvent(string eventName, Dictionary<string, string> parameters);
	}

	// The plug-in's singleton: Instance finds the component or creates it on a kept GameObject.
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		private static T mInstance;

		public static T Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = FindObjectOfType<T>();
					if (mInstance == null)
					{
						GameObject go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						mInstance = go.AddComponent<T>();
					}
				}
				return mInstance;
			}
		}
	}

	public class Flurry : MonoSingleton<Flurry>, IAnalytics
	{
		public class Record
		{
			public string Kind;	// "Log", "Begin" or "End"
			public string Name;
			public Dictionary<string, string> Parameters;
		}

		public readonly List<Record> Events = new List<Record>();
		public string SessionApiKey { get; private set; }
		public string AppVersion { get; private set; }
		public LogLevel Level { get; private set; }

		// The session of this platform (an Android build): its key is the Android one.
		public void StartSession(string apiKeyIOS, string apiKeyAndroid) { SessionApiKey = apiKeyAndroid; }
		public void SetLogLevel(LogLevel level) { Level = level; }
		public void LogAppVersion(string version) { AppVersion = version; }
		public void LogEvent(string eventName) { Add("Log", eventName, null); }
		public void LogEvent(string eventName, Dictionary<string, string> parameters) { Add("Log", eventName, parameters); }
		public void BeginLogEvent(string eventName) { Add("Begin", eventName, null); }
		public void BeginLogEvent(string eventName, Dictionary<string, string> parameters) { Add("Begin", eventName, parameters); }
		public void EndLogEvent(string eventName) { Add("End", eventName, null); }
		public void EndLogEvent(string eventName, Dictionary<string, string> parameters) { Add("End", eventName, parameters); }

		private void Add(string aKind, string aName, Dictionary<string, string> aParameters)
		{
			Events.Add(new Record { Kind = aKind, Name = aName, Parameters = aParameters == null ? null : new Dictionary<string, string>(aParameters) });
		}
	}
}
