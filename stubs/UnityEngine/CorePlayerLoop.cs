// Stand-in for the Unity engine (UnityEngine): the player loop (driven by the host through PlayerLoopStandIn), Time and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// The stand-in's own entry: the host (or a test) runs frames; nothing here is Unity API.
	public static class PlayerLoopStandIn
	{
		public static bool QuitRequested { get; internal set; }
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "GameStandIn", "persistent");
		// The build order, as Unity's build settings hold it: Assets/Configs/BuildLevels.txt, one level a line (blank: no level at that index).
		public static List<string> LevelNames = File.ReadAllLines(Path.Combine(AssetStandIn.Root, "Configs", "BuildLevels.txt")).ToList();
		public static event Action<string> LevelLoaded;	// raised when a level has loaded, before OnLevelWasLoaded is sent
		internal static string sPendingLevel;
		static bool sQuitSent;
		static GameObject sMousePressed;

		public static void RunFrame(float aDeltaTime)
		{
			Time.sFrameCount++;
			Time.sUnscaledDeltaTime = aDeltaTime;
			Time.sUnscaledTime += aDeltaTime;
			Time.sDeltaTime = Math.Min(aDeltaTime, Time.maximumDeltaTime) * Time.timeScale;
			Time.sTime += Time.sDeltaTime;
			Input.BeginFrame();

			Time.sInFixed = true;
			while (Time.timeScale > 0f && Time.fixedDeltaTime > 0f && Time.sFixedTime + Time.fixedDeltaTime <= Time.sTime)
			{
				Time.sFixedTime += Time.fixedDeltaTime;
				RunStarts();
				ForEach(m => m.FixedUpdate);
				Physics.Simulate(Time.fixedDeltaTime);
				Coroutine.Run(Coroutine.Wait.Fixed);
			}
			Time.sInFixed = false;

			RunStarts();
			SendMouseEvents();
			ForEach(m => m.Update);
			Coroutine.Run(Coroutine.Wait.Frame);
			ForEach(m => m.LateUpdate);
			Object.ProcessDestroyQueue();
			Coroutine.Run(Coroutine.Wait.EndOfFrame);
			Object.ProcessDestroyQueue();
			if (sPendingLevel != null) LoadPendingLevel();
			if (QuitRequested && !sQuitSent) { sQuitSent = true; SendToAll(m => m.OnApplicationQuit, null); }
			MonoBehaviour.sBehaviours.RemoveAll(b => b.mDestroyed);
		}

		// As the engine does before Update: a press of the first mouse button (or a touch) sends OnMouseDown to the object whose
		// collider the main camera's ray under the pointer hits first; its release over that same object sends OnMouseUpAsButton.
		static void SendMouseEvents()
		{
			// Only OnMouseDown and OnMouseUpAsButton are sent, and only on the frames when the
			// button goes down or up; Unity also sends OnMouseUp, OnMouseDrag, OnMouseEnter,
			// OnMouseOver and OnMouseExit.
			if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0)) return;
			Camera lCamera = Camera.main;
			RaycastHit lHit;
			GameObject lUnder = lCamera != null && Physics.Raycast(lCamera.ScreenPointToRay(Input.mousePosition), out lHit) ? lHit.collider.gameObject : null;
			if (Input.GetMouseButtonDown(0))
			{
				sMousePressed = lUnder;
				if (lUnder != null) lUnder.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetMouseButtonUp(0))
			{
				if (lUnder != null && lUnder == sMousePressed) lUnder.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
				sMousePressed = null;
			}
		}

		static void RunStarts()
		{
			while (MonoBehaviour.sStartPending.Count > 0)
			{
				MonoBehaviour[] lBatch = MonoBehaviour.sStartPending.ToArray();
				MonoBehaviour.sStartPending.Clear();
				foreach (MonoBehaviour b in lBatch)
					if (!b.mDestroyed && !b.mStarted && b.isActiveAndEnabled) { b.mStarted = true; MonoBehaviour.Call(b, b.Msg.Start); }
			}
		}

		static void ForEach(Func<MonoBehaviour.Messages, System.Reflection.MethodInfo> aMessage)
		{
			foreach (MonoBehaviour b in MonoBehaviour.sBehaviours.ToArray())
			{
				if (b.mDestroyed || !b.mStarted || !b.isActiveAndEnabled) continue;
				System.Reflection.MethodInfo m = aMessage(b.Msg);
				if (m != null) MonoBehaviour.Call(b, m);
			}
		}

		internal static void SendToAll(Func<MonoBehaviour.Messages, System.Reflection.MethodInfo> aMessage, object[] aArgs)
		{
			foreach (MonoBehaviour b in MonoBehaviour.sBehaviours.ToArray())
				if (!b.mDestroyed && b.mAwoken && b.gameObject.activeInHierarchy) MonoBehaviour.Call(b, aMessage(b.Msg), aArgs);
		}

		static void LoadPendingLevel()
		{
			string lLevel = sPendingLevel;
			sPendingLevel = null;
			foreach (GameObject g in GameObject.SceneObjects().ToArray())
				if (!g.mDestroyed && (object)g.transform.mParent == null && !g.mKeepOnLoad) g.DestroyNow();
			Application.sLoadedLevelName = lLevel;
			Application.sLoadedLevel = LevelNames.IndexOf(lLevel);
			Time.sTimeSinceLevelLoad = Time.sTime;
			Debug.Log("Level loaded: " + lLevel);
			if (LevelLoaded != null) LevelLoaded(lLevel);
			SendToAll(m => m.OnLevelWasLoaded, new object[] { Application.sLoadedLevel });
		}

		// The app goes to the background (true) or comes back (false): OnApplicationFocus and OnApplicationPause to every live script.
		public static void SendApplicationPause(bool aPaused)
		{
			SendToAll(m => m.OnApplicationFocus, new object[] { !aPaused });
			SendToAll(m => m.OnApplicationPause, new object[] { aPaused });
		}

		// Destroys every object and clears all state, so that tests are isolated.
		public static void Reset()
		{
			foreach (GameObject g in GameObject.SceneObjects().Where(g => (object)g.transform.mParent == null).ToArray()) if (!g.mDestroyed) g.DestroyNow();
			foreach (Object o in Object.AllLive()) if (!o.mDestroyed) o.DestroyNow();
			Object.sLive.Clear();
			Object.sDestroyQueue.Clear(); Object.sDelayedDestroy.Clear();
			MonoBehaviour.sBehaviours.Clear(); MonoBehaviour.sStartPending.Clear(); Coroutine.sRunning.Clear();
			AssetStandIn.Clear();
			Physics.Clear();
			Input.Clear();
			QuitRequested = sQuitSent = false; sPendingLevel = null; LevelLoaded = null; sMousePressed = null;
			Application.sLoadedLevelName = ""; Application.sLoadedLevel = 0;
			Time.sTime = Time.sDeltaTime = Time.sUnscaledTime = Time.sUnscaledDeltaTime = Time.sFixedTime = Time.sTimeSinceLevelLoad = 0f;
			Time.sFrameCount = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
			DeviceClockStandIn.sAhead = TimeSpan.Zero;
			Screen.SetResolution(1920, 1080, true);
		}
	}

	public static class Time
	{
		internal static float sTime, sDeltaTime, sUnscaledTime, sUnscaledDeltaTime, sFixedTime, sTimeSinceLevelLoad;
		internal static int sFrameCount;
		internal static bool sInFixed;
		public static float timeScale = 1f, fixedDeltaTime = 0.02f, maximumDeltaTime = 0.3333333f;
		public static float deltaTime { get { return sInFixed ? fixedDeltaTime : sDeltaTime; } }
		public static float time { get { return sInFixed ? sFixedTime : sTime; } }
		public static float unscaledTime { get { return sUnscaledTime; } }
		public static float unscaledDeltaTime { get { return sUnscaledDeltaTime; } }
		// The frame clock of the stand-in (sum of the frames' real durations), so runs are reproducible.
		public static float realtimeSinceStartup { get { return sUnscaledTime; } }
		public static float timeSinceLevelLoad { get { return sTime - sTimeSinceLevelLoad; } }
		public static int frameCount { get { return sFrameCount; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string aCondition, string aStackTrace, LogType aType);
		public static event LogCallback logMessageReceived, logMessageReceivedThreaded;
		internal static string sLoadedLevelName = "";
		internal static int sLoadedLevel;

		public static string persistentDataPath { get { Directory.CreateDirectory(PlayerLoopStandIn.PersistentDataPath); return PlayerLoopStandIn.PersistentDataPath; } }
		public static string dataPath { get { return AssetStandIn.Root; } }
		public static string streamingAssetsPath { get { return Path.Combine(AssetStandIn.Root, "StreamingAssets"); } }
		/// <summary>
		/// Fixed to Android in this stub; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		public static string unityVersion { get { return "5.3.5f1"; } }
		public static string bundleIdentifier = "com.standin.game";
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static string loadedLevelName { get { return sLoadedLevelName; } }
		public static int loadedLevel { get { return sLoadedLevel; } }

		public static void LoadLevel(string aName) { PlayerLoopStandIn.sPendingLevel = aName; }
		/// <summary>
		/// An index outside the build list queues a level named by the number itself; Unity logs an
		/// error and loads nothing.
		/// </summary>
		public static void LoadLevel(int aIndex) { LoadLevel(aIndex >= 0 && aIndex < PlayerLoopStandIn.LevelNames.Count ? PlayerLoopStandIn.LevelNames[aIndex] : aIndex.ToString()); }
		/// <summary>
		/// This only sets a flag, so OnApplicationQuit goes out at the end of the current frame and
		/// nothing here ends the process; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); PlayerLoopStandIn.QuitRequested = true; }
		/// <summary>
		/// This only writes to the log; Unity hands the address to the system to open.
		/// </summary>
		public static void OpenURL(string aUrl) { Debug.Log("Application.OpenURL: " + aUrl); }

		internal static void RaiseLog(string aCondition, string aStackTrace, LogType aType)
		{
			if (logMessageReceived != null) logMessageReceived(aCondition, aStackTrace, aType);
			if (logMessageReceivedThreaded != null) logMessageReceivedThreaded(aCondition, aStackTrace, aType);
		}
	}
}
