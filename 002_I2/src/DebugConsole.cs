/*
 * Debug screen that shows the current debug section's name and content, refreshed every frame. On
 * Awake it pauses a running combat level and remembers doing so, so OnDestroy resumes the battle
 * only in that case. The next and previous handlers only refresh the displayed name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaTools;
using FrimaEngine;


using UnityEngine.UI;

public class DebugConsole:UIScreen
{
    private const int CAMERA_FORCED_DEPTH = 200;

    public Text m_SectionLabel;
    public Text m_ConsoleLabel;

    private bool m_HasPausedTheGame = false;

    private void Awake()
    {
        m_ConsoleLabel.text = string.Empty;
        m_SectionLabel.text = string.Empty;

        if (!MonoSingleton<CombatManager>.Instance.IsGamePaused() && MonoSingleton<CombatTransitionManager>.Instance.IsInCombatLevel)
        {
            MonoSingleton<CombatManager>.Instance.OnGamePaused();
            MonoSingleton<CombatManager>.Instance.PauseBattle(false);
            m_HasPausedTheGame = true;
        }
    }

    private void Start()
    {
        RefreshSections();
        RefreshSectionNameDisplay();
        // The content label is shown only after a 0.2 second delay.
        StartCoroutine(WaitAndActivateConsoleText());
        // force depth
        m_ScreenCameras[0].depth = (float)CAMERA_FORCED_DEPTH;
    }

    protected override void OnDestroy()
    {
        // The battle is resumed only if this screen paused it and combat is still loaded.
        if (m_HasPausedTheGame && MonoSingleton<CombatTransitionManager>.Instance.IsInCombatLevel)
        {
            MonoSingleton<CombatManager>.Instance.OnGamePaused();
            MonoSingleton<CombatManager>.Instance.ResumeBattle();
            m_HasPausedTheGame = false;
        }
    }

    private IEnumerator WaitAndActivateConsoleText()
    {
        yield return new WaitForSeconds(0.2f);
        m_ConsoleLabel.gameObject.SetActive(true);
    }

    private void Update()
    {
        RefreshSectionNameDisplay();
        m_ConsoleLabel.text = DebugDisplayManager.GetCurrentSectionContent();
    }

    public void OnNextButtonClick()
    {
        RefreshSectionNameDisplay();
    }

    public void OnPreviousButtonClick()
    {
        RefreshSectionNameDisplay();
    }

    public void OnCloseButton()
    {
        ScreenManager.Instance.HideScreen(EScreenMap.GetValue(EScreen.DebugConsole).m_Screen);
    }

    private void RefreshSectionNameDisplay()
    {
        m_SectionLabel.text = DebugDisplayManager.Instance.GetCurrentSectionName();
    }

    private void RefreshSections()
    {
        DebugUtil.RefreshDebugDisplaySection();
        DebugUtil.FeedTutorialDebugDisplay();
    }
}
