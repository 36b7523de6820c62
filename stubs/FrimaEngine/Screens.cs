// Stand-in for the maker's engine library (FrimaEngine): UI screens and the screen manager.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FrimaEngine
{
	public class UIScreen : MonoBehaviour
	{
		public List<Camera> m_ScreenCameras = new List<Camera>();

		// The RData the screen was shown from, set by ScreenManager.
		public RData ScreenData { get; internal set; }
		public ScreenManager.Layer ScreenLayer { get; internal set; }

		public virtual void InitInfos(object a_Infos) { }

		protected virtual void OnDestroy() { }
	}

	// Shows screens (prefab assets addressed by RData) and changes levels.
	public class ScreenManager : MonoSingleton<ScreenManager>
	{
		public enum Layer
		{
			Background,
			Default,
			Popup,
			Overlay,
			Transition,
		}

		public RData m_DefaultTransitionScreen;

		public static event Action<string> OnLevelChange;
		public static event Action<string> OnLevelChanged;
		public static event Action<RData, UIScreen> OnScreenLoaded;
		public static event Action<RData, UIScreen> OnScreenDestroyed;
		public static event Action<RData, UIScreen> OnScreenAnimationInDone;

		private readonly List<UIScreen> mScreens = new List<UIScreen>();

		public Coroutine<UIScreen> ShowAndGetScreen(RData aScreen, object aParams = null)
		{
			return ShowAndGetScreen(aScreen, Layer.Default, aParams);
		}

		public Coroutine<UIScreen> ShowAndGetScreen(RData aScreen, Layer aLayer, object aParams = null)
		{
			return this.StartCoroutine<UIScreen>(ShowRoutine(aScreen, aLayer, aParams));
		}

		public Coroutine ShowScreen(RData aScreen, object aParams = null)
		{
			return ShowAndGetScreen(aScreen, aParams).coroutine;
		}

		private IEnumerator ShowRoutine(RData aScreen, Layer aLayer, object aParams)
		{
			UIScreen lScreen = GetScreen(aScreen);
			if (lScreen == null && !RData.IsNullOrEmpty(aScreen))
			{
				yield return aScreen.Load();
				GameObject lPrefab = aScreen.target as GameObject;
				if (lPrefab == null)
				{
					UnityEngine.Debug.LogError("ScreenManager: screen prefab not found: " + aScreen);
					yield break;
				}
				GameObject lGO = (GameObject)Instantiate(lPrefab);
				lGO.transform.SetParent(transform, false);
				lScreen = lGO.GetComponentInChildren<UIScreen>();
				if (lScreen == null)
				{
					UnityEngine.Debug.LogError("ScreenManager: no UIScreen on " + aScreen);
					Destroy(lGO);
					yield break;
				}
				if (lScreen.m_ScreenCameras == null || lScreen.m_ScreenCameras.Count == 0) lScreen.m_ScreenCameras = new List<Camera>(lGO.GetComponentsInChildren<Camera>(true));
				lScreen.ScreenData = aScreen;
				lScreen.ScreenLayer = aLayer;
				mScreens.Add(lScreen);
				lScreen.InitInfos(aParams);
				if (OnScreenLoaded != null) OnScreenLoaded(aScreen, lScreen);
				yield return null;
				if (OnScreenAnimationInDone != null && lScreen != null) OnScreenAnimationInDone(aScreen, lScreen);
			}
			yield return lScreen;
		}

		public UIScreen GetScreen(RData aScreen)
		{
			mScreens.RemoveAll(s => s == null);
			return mScreens.Find(s => s.ScreenData == aScreen);
		}

		public bool ContainsScreen(RData aScreen)
		{
			return GetScreen(aScreen) != null;
		}

		public Coroutine HideScreen(RData aScreen)
		{
			return HideScreen(GetScreen(aScreen));
		}

		// Destroys the screen at once and unloads its prefab; the returned coroutine ends on the next frame, once it is gone.
		public Coroutine HideScreen(UIScreen aScreen)
		{
			if (aScreen != null)
			{
				mScreens.Remove(aScreen);
				if (OnScreenDestroyed != null) OnScreenDestroyed(aScreen.ScreenData, aScreen);
				Destroy(aScreen.gameObject);
				// The screen's prefab is let go with it: its RData reads as loaded again only once the screen is shown anew.
				if (aScreen.ScreenData != null) aScreen.ScreenData.Dispose();
			}
			return StartCoroutine(NextFrame());
		}

		private static IEnumerator NextFrame()
		{
			yield return null;
		}

		public Coroutine ChangeLevelWithoutTransition(RData aLevel)
		{
			return StartCoroutine(ChangeLevelRoutine(SceneName(aLevel)));
		}

		private IEnumerator ChangeLevelRoutine(string aLevelName)
		{
			if (OnLevelChange != null) OnLevelChange(aLevelName);
			Application.LoadLevel(aLevelName);
			yield return null;
			if (OnLevelChanged != null) OnLevelChanged(aLevelName);
		}

		// A scene RData names its scene by m_Name, else by its file name, else by its GUID.
		public static string SceneName(RData aLevel)
		{
			if (RData.IsNullOrEmpty(aLevel)) return string.Empty;
			if (!string.IsNullOrEmpty(aLevel.m_Name)) return aLevel.m_Name;
			if (!string.IsNullOrEmpty(aLevel.m_Path)) return System.IO.Path.GetFileNameWithoutExtension(aLevel.m_Path);
			return aLevel.m_GUID;
		}
	}
}
