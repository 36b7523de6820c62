using UnityEngine;
using FrimaEngine;

/// <summary>
/// System cheats: consoles, save reset, FPS overlay, analytics test and hardware scaling.
/// </summary>
public class SystemCheatPanel : CheatSectionPanel {
    private bool m_IsFPSVisible;

    public void Update() {
        // Each M key press runs TakeMemorySnapshot, which lowers the hardware scaling factor.
        if (Input.GetKeyDown(KeyCode.M)) {
            TakeMemorySnapshot();
        }
    }

    /// <summary>
	/// Raises the show console click event.
	/// </summary>
    public void OnShowConsoleClick() {
        ConsolePlusScreen.ActivateDebuggerDevice(true, true);
    }

    public void OnShowDebugConsole() {
        // The debug console is shown before the cheat menu is hidden.
        ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.DebugConsole].m_Screen);
        
        MonoSingleton<CheatManagerNex>.Instance.HideCheats();
    }

    /// <summary>
	/// Is used to delete save file (including progression and lost scores)
	/// </summary>
    public void OnDeleteSaveGame() {
        FrimaEngine.MonoSingleton<SaveManager>.Instance.DeleteSaveGame();
        // Clears the stored initial quality autodetect check along with the save.
        FrimaEngine.MonoSingleton<QualityManagerNex>.Instance.ClearInitialAutodetectQualitySettingCheck();
    }

    /// <summary>
	/// Raises the shield scanner debug camera feed change event.
	/// </summary>
    public void OnScanFeed() {
        // Static flag, so the toggle applies to every ShieldScanner at once.
        ShieldScanner.SHOW_DEBUG_CAMERA_FEED = !ShieldScanner.SHOW_DEBUG_CAMERA_FEED;
    }
	
	/// <summary>
	/// Is Used to restart the game based on the current state and the save and restore options of the game
	/// </summary>
	public void RestartGame() {
		FrimaEngine.MonoSingleton<ApplicationManager>.Instance.RestarApp();
	}

    /// <summary>
    /// Is used to display the fps overlay.
    /// </summary>
    public void ShowFps() {

        // Visibility is read from ScreenManager on each call, so the toggle stays correct if the
        // overlay was closed elsewhere.
        m_IsFPSVisible = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.FpsCounterOverlay].m_Screen) != null;
        if(m_IsFPSVisible) {
            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.FpsCounterOverlay].m_Screen);
        } else {
            ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.FpsCounterOverlay].m_Screen);
            m_IsFPSVisible = true;
        }
    }

    /// <summary>
    /// Method sends a dummy analytics test event
    /// </summary>
    public void SendAnalyticsTestEvent() {
        FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.LogEvent(AnalyticsEvent.FrimaAnalyticsTest);
    }
    /// <summary>
    /// Decrements the hardware scaling factor.
    /// </summary>
    public void TakeMemorySnapshot() {
        FrimaEngine.MonoSingleton<QualityManagerNex>.Instance.DecrementHardwareScalingFactor();
    }

    public void ReduceVertexBlendTextureMapping() {
        // Raises the hardware scaling factor; TakeMemorySnapshot lowers it.
        FrimaEngine.MonoSingleton<QualityManagerNex>.Instance.IncrementHardwareScalingFactor();
    }
}
