/*
 * Shows the defeat screen after a lost combat, picks a random tip, and offers a way back to the
 * world map or a restart of the mission. Each button first saves game data, and the navigation
 * happens only in that save's callback. Both callbacks first check whether the lost mission is the
 * current tutorial mission. If it is, they hand control to the tutorial manager instead.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;
using TMPro;

public class CombatResultScreenLose : UIScreen
{
    #region MemberVariables

    public TextMeshProUGUI m_TipText;

    public List<LocalizationID> m_DefeatTipsLocID = new List<LocalizationID>();

    private MissionData mMissionData;
    #endregion


    #region Unity API

    private void Start()
    {

        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound("Defeat", 1f);

    }

    #endregion

    #region UIScreen API

    public override void InitInfos(object a_Infos)
    {
        // Expects an object array whose first entry is the lost MissionData; an entry of another
        // type leaves mMissionData null through the as cast.
        object[] infos = (object[])a_Infos;
        mMissionData = infos[0] as MissionData;
        // Random.Range with ints excludes the upper bound, so with three tips it returns 0, 1 or
        // 2; the list needs at least one entry for the index to exist.
        m_TipText.text = m_DefeatTipsLocID[Random.Range(0, m_DefeatTipsLocID.Count)].Text;

    }
    #endregion

    #region Callback

    // Callback on "WORLD MAP button click"
    public void OnOnWorldMapButtonClick()
    {
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForContinue);
    }

    // Callback on save game completed
    public void OnSaveGameCompletedForContinue()
    {
        TutorialManager tutorialManager = MonoSingleton<TutorialManager>.Instance;
        // The tutorial branch is taken only while a tutorial is active and its current mission is
        // the one CombatManager just ran; otherwise combat ends normally and this screen is
        // hidden.
        if (tutorialManager.IsTutorialActive && tutorialManager.GetCurrentTutorialMission() == MonoSingleton<CombatManager>.Instance.MissionData)
        {
            tutorialManager.CancelBattleTutorialStep();
        }
        else
        {
            MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.WorldMap, true, null, true);
            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        }
    }

    // Callback on "RESTART MISSION button click"
    public void OnRestartClick()
    {
        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveGameCompletedForRestart);
    }

    // Callback on save game completed
    void OnSaveGameCompletedForRestart()
    {
        TutorialManager tutorialManager = MonoSingleton<TutorialManager>.Instance;
        if (tutorialManager.IsTutorialActive && tutorialManager.GetCurrentTutorialMission() == MonoSingleton<CombatManager>.Instance.MissionData)
        {
            tutorialManager.RestartBattleTutorialStep(mMissionData);
        }
        else
        {
            // With fewer than four unlocked powers the mission restarts directly. From four on,
            // combat ends without a transition and the power selector scene opens, receiving the
            // same mission in its screen info.
            if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount < 4)
                MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(mMissionData);
            else
            {
                MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
                ScreenInfo infos = new ScreenInfo(EScreen.PowerSelectorCollection, new object[]{ mMissionData });
                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true, infos, false, false, true);
            }
        }
    }

    #endregion
}
