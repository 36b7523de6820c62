/*
 * Pause overlay. On start it mirrors the stored music and effects volumes into sliders and fill
 * meters, picks the quit button for the current level type, and listens to the back button to
 * unpause. Slider changes write straight back to OptionsManager. Quitting either ends the combat
 * to the world map, cancels an active battle tutorial step, or, for the try-power level, leaves
 * for the power collection screen. Teardown restores Time.timeScale to 1 and tells CombatManager
 * the game has resumed.
 */
using FrimaEngine;

using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : UIScreen {
    #region UI Handling elements
    public SliderIgloo MusicSlider;
    public SliderIgloo SFXSlider;

    public ImageIgloo MusicMeter;
    public ImageIgloo SFXMeter;

    public ButtonIgloo BackToMapButton;

    public GameObject m_NormalButton;
    public GameObject m_TryPowerButton;

    #endregion

    #region Initialization
    void Start() {
        MusicSlider.value = MonoSingleton<OptionsManager>.Instance.Options.MusicVolume;
        MusicMeter.fillAmount = MusicSlider.value;

        SFXSlider.value = MonoSingleton<OptionsManager>.Instance.Options.FXVolume;
        SFXMeter.fillAmount = SFXSlider.value;

        // Exactly one of the two button sets is active: the try-power variant only when the
        // current level is EScene.TryPower.
        bool lIsTryPowerLevel = FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower;
        m_NormalButton.SetActive(!lIsTryPowerLevel);
        m_TryPowerButton.SetActive(lIsTryPowerLevel);

        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += UnpauseGame;
        // The quality dropdown is optional; it is initialized only when that component sits on the
        // same object.
        QualityDropDown lQualityDropdown = gameObject.GetComponent<QualityDropDown>();
        if(lQualityDropdown != null) {
            lQualityDropdown.InitializeDropDown();
        }
    }
    #endregion

    #region Destroy
    protected override void OnDestroy() {
        // Resuming happens on destroy, so any path that destroys this screen restores time and
        // notifies combat if a CombatManager exists.
        Time.timeScale = 1.0f;

        if(MonoSingleton<CombatManager>.IsInstantiated) {
            MonoSingleton<CombatManager>.Instance.OnGameResumed();
        }

        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= UnpauseGame;
        base.OnDestroy();
    }
    #endregion

    #region Quit events
    public void QuitCombat() {
        TutorialManager lTutorialManager = FrimaEngine.MonoSingleton<TutorialManager>.Instance;
        MissionData lMissionData = FrimaEngine.MonoSingleton<CombatManager>.Instance.MissionData;
        // During a battle tutorial step for the same mission as the running combat, quitting
        // cancels that step instead of ending the combat.
        if(MonoSingleton<TutorialManager>.IsInstantiated && lTutorialManager.IsTutorialActive && lTutorialManager.IsBattleTutorialStep && lTutorialManager.GetCurrentTutorialMission() == lMissionData) {
            lTutorialManager.CancelBattleTutorialStep();
        } else {
            MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.WorldMap, true, null, true);
        }
        ScreenManager.Instance.HideScreen(this);
    }

    public void QuitCombatTryPower() {
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen);
        ScreenInfo lScreenInfo = new ScreenInfo(EScreen.PowerCollectionScreen, null);

        MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.PowerCollection, true, lScreenInfo, false);
        ScreenManager.Instance.HideScreen(this);
    }
    #endregion

    #region UI interactions
    /// <summary>
    /// Allow to unpause the game
    /// </summary>
    public void UnpauseGame() {
        // Only hides the widget; time scale and combat are restored in OnDestroy.
        FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
    }

    /// <summary>
    /// Used to modify music volume
    /// </summary>
    public void OnSoundValueChanged() {
        MonoSingleton<OptionsManager>.Instance.UpdateMusicVolume(MusicSlider.value);
        MusicMeter.fillAmount = MusicSlider.value;
    }
    /// <summary>
    /// Used to modify the sfx value
    /// </summary>
    public void OnSFXValueChanged() {
        MonoSingleton<OptionsManager>.Instance.UpdateSFXValume(SFXSlider.value);
        SFXMeter.fillAmount = SFXSlider.value;
    }


    #endregion
}
