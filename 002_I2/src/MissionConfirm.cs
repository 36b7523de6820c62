/*
 * Confirmation popup for a mission that tracks a world object on screen, shows the mission's
 * difficulty and launches the fight. InitInfos stores the mission and parent object, caches both
 * cameras and the popup size, and activates the difficulty art that matches BattleType. Update
 * then moves the screen camera each frame so the popup follows the parent's projected position.
 * OnClickFight runs once per popup and either starts combat directly or hands the mission to the
 * power selector scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;
using System;

using Random = UnityEngine.Random;

public class MissionConfirm : UIScreen
{
    // This is an offset from 0.0 to 1.0
    [Header("Offset from 0.0 to 1.0")]
    public Vector2 m_Offset = new Vector2(0.0f, 0.0f);

    /// <summary>
    /// One set of four alternative difficulty visuals; InitDifficulty activates exactly one of them
    /// per container for the four handled battle types.
    /// </summary>
    [Serializable]
    public struct ImageContainer
    {
        public GameObject m_Easy;
        public GameObject m_Medium;
        public GameObject m_Hard;
        public GameObject m_Boss;
    }
    /// <summary>
    /// Every container in the list gets the same difficulty, so several visual groups can switch
    /// together.
    /// </summary>
    public List<ImageContainer> m_DifficultyList = new List<ImageContainer>();

    private Camera m_ScreenCamera;
    private Camera m_MainCamera;
    private MissionData m_FightData;
    private GameObject m_Parent;
    private Vector2 m_SizeDelta;
    private Vector2 m_HalfDelta;

    /// <summary>
    /// Guards against double taps; once true, OnClickFight does nothing.
    /// </summary>
    private bool m_IsFightLaunched;

    public override void InitInfos(object a_Infos)
    {
        // Expects an object[] with the MissionData at index 0 and the followed GameObject at index
        // 1.
        object[] tempInfos = a_Infos as object[];

        m_FightData = tempInfos[0] as MissionData;
        m_Parent = tempInfos[1] as GameObject;

        m_MainCamera = Camera.main;
        m_ScreenCamera = m_ScreenCameras[0];        
        m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
        m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);

        // Needs m_FightData, so it runs only after the data is read.
        InitDifficulty(m_FightData.BattleType);

        base.InitInfos(a_Infos);
    }    

    private void InitDifficulty(EBattleType aEBattleType)
    {
        for (int i = 0; i < m_DifficultyList.Count; ++i)
        {
            // A battle type outside the four handled values leaves all four objects inactive.
            m_DifficultyList[i].m_Easy.SetActive(aEBattleType == EBattleType.EASY);
            m_DifficultyList[i].m_Medium.SetActive(aEBattleType == EBattleType.REGULAR);
            m_DifficultyList[i].m_Hard.SetActive(aEBattleType == EBattleType.HARD);
            m_DifficultyList[i].m_Boss.SetActive(aEBattleType == EBattleType.BOSS);
        }
    }

    private void Update()
    {
        // Without the main camera or the parent nothing can be placed, so this frame only retries
        // Camera.main.
        if (m_MainCamera == null || m_Parent == null)
        {
            m_MainCamera = Camera.main;
            return;
        }

        // The rect size may still be zero when InitInfos runs before layout; it is read again here
        // so the position math below is not collapsed to zero.
        if (m_SizeDelta.x < 1.0f || m_SizeDelta.y < 1.0f)
        {
            m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
            m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);

            Debug.LogError("MissionConfirm::Update. need to set m_SizeDelta. Maybe set this in Start instead of InitInfos");
        }

        // Get the parent object's screen position
        Vector3 animPosViewportVal = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);

        // Offset the screen position by the adjustment value
        animPosViewportVal = new Vector3(animPosViewportVal.x + m_Offset.x,
                                          animPosViewportVal.y + m_Offset.y,
                                            animPosViewportVal.z);

        // calculate pos and convert it to a vector3
        Vector3 newPos = new Vector3
        (
            -(animPosViewportVal.x * m_SizeDelta.x - m_HalfDelta.x),
            -(animPosViewportVal.y * m_SizeDelta.y - m_HalfDelta.y),
            m_ScreenCamera.transform.localPosition.z
        );

        // Apply the modified camera position to the screen camera
        m_ScreenCamera.transform.localPosition = newPos;
    }

    /// <summary>
    /// The scene change differs in its fourth argument only, which is false when this mission is
    /// the active tutorial mission and true otherwise.
    /// </summary>
    public void OnClickFight()
    {
        if (!m_IsFightLaunched)
        {
            m_IsFightLaunched = true;

            if (ProgressionManager.PowerProgressionManager.UnlockedPowerCount < 4)
            {
                AutoSelectPower();
                LaunchBattle();
            }
            else
            {
                ScreenInfo lNextInfo = new ScreenInfo(EScreen.PowerSelectorCollection, new object[]{
                        m_FightData
                    });

                if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive && MonoSingleton<TutorialManager>.Instance.GetCurrentTutorialMission() == m_FightData)
                {
                    MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true, lNextInfo, false, false, true);
                }
                else
                {
                    MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true, lNextInfo, true, false, true);
                }
            }
        }
    }

    private void AutoSelectPower()
    {
        // Fills inventory slots 0 to Count-1 with the unlocked powers in list order.
        ReadOnlyCollection<EPower> lPowersArray = ProgressionManager.PowerProgressionManager.UnlockedPower;

        for (int i = 0; i < lPowersArray.Count; i++)
        {
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(i, lPowersArray[i]);
        }
    }

    private void LaunchBattle()
    {
        TutorialManager battleTutorialManager = MonoSingleton<TutorialManager>.Instance;
        MissionData battleTutorialData = battleTutorialManager.GetCurrentTutorialMission();

        // For the active tutorial mission, BeginCombat is not called from here; the save still
        // runs.
        if (battleTutorialManager.IsTutorialActive && battleTutorialData == m_FightData)
        {
        }
        else
        {
            CombatTransitionManager.Instance.BeginCombat(m_FightData);
        }

        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }
}
