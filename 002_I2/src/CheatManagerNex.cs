/*
 * Shows the cheat widget screen only when the application's debug object exists, and tracks its
 * visibility so it is shown once until a CheatScreen is destroyed or HideCheats runs.
 */
using UnityEngine;

using Log = FrimaEngine.Debug;
using FrimaEngine;
public class CheatManagerNex : MonoSingleton<CheatManagerNex>{
	public static bool IsCheatActive 
	{
		get
		{
			bool isCheatActive = false;
			isCheatActive = ApplicationManager.Instance.AppDebugExist();
			
			return isCheatActive;
		}
	}
	bool mIsVisible = false;
	
	protected override void Init() {
	}
	
	public void ShowCheats() 
	{
		
		if (!mIsVisible && IsCheatActive)
		{
			mIsVisible = true;
			MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CheatScreen, null);
		}
		// Subscribes on every call, whether or not the screen was shown.
		ScreenManager.OnScreenDestroyed += OnScreenDestroyed;
	}

	public void HideCheats()
	{
		if (mIsVisible)
		{
			mIsVisible = false;
			MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.CheatScreen);
		}
	}
	
	/// <summary>
	/// Destruction du screen, on repasse is visible a false
	/// </summary>
	/// <param name="aData">A data.</param>
	/// <param name="aScreen">A screen.</param>
	public void OnScreenDestroyed(RData aData, UIScreen aScreen)
	{
		// Reacts only to a CheatScreen, then drops the subscription.
		if(aScreen is CheatScreen)
		{
			mIsVisible = false;
			ScreenManager.OnScreenDestroyed -= OnScreenDestroyed;
		}
	}
	
	protected override void OnDestroy()
	{
		// Unsubscribes from the static event so it no longer points at this destroyed object.
		ScreenManager.OnScreenDestroyed -= OnScreenDestroyed;
	}
	
}
