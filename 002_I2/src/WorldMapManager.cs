#define ENABLE_CRITTERCISM

using UnityEngine;
using System.Collections;
using FrimaEngine;
using System.Collections.Generic;

#if !UNITY_EDITOR || ENABLE_CRITTERCISM
using Crittercism;
#endif

public class WorldMapManager : MonoSingleton<WorldMapManager>
{
    public List<WorldZone> m_Zones;

    public float m_CombatCubeDetectionDistance = 4f;

    public FortrexController m_Fortrex;

    public Transform m_MapBoundary_BottomLeft; // Use for relative position on map
    public Transform m_MapBoundary_TopRight; // Use for relative position on map

    public RData SoundBankToLoad;

    public Vector3 m_CombatCubeClickColBoxSize;

    private WorldZone m_CurrentWorldZoneUnlocked;

    private Vector3 m_LastFortrexPosition;
    private float m_FortrexUnitDriven;

    private bool m_IsReadyForTutorial = false;

    private List<CombatCube> mCombatCubeList = new List<CombatCube>();
    public class ShowConfirmStack
    {
        public bool m_Show;
        public MissionData m_FightData;
        public GameObject m_Parent;
        public ECombatCubeState m_CubeState;
        public TouchPointCube m_TouchPointCube;
    }

    private List<ShowConfirmStack> m_ShowConfirmStack = new List<ShowConfirmStack>();

    public class LoadedScreenInfo
    {
        public UIScreen m_UIScreen;
        public MissionData m_FightData;
        public TouchPointCube m_TouchPointCube;
    }

    private List<LoadedScreenInfo> m_LoadedScreenInfo = new List<LoadedScreenInfo>();

    public WorldZone CurrentWorldZone
    {
        get
        {
            return m_CurrentWorldZoneUnlocked;
        }
    }

    public bool IsReadyForTutorial
    {
        get
        {
            return m_IsReadyForTutorial;
        }
    }

    public WorldZone GetLastZoneUnlocked()
    {
        int lLastZoneIndex = m_Zones.Count - 1;
        for (int i=0; i<m_Zones.Count; ++i)
        {
            if (m_Zones[i].m_Zone >= EZone.VehicleClay) // Skip non standard zones.
                continue;

            if (m_Zones[i].Unlocked)
            {
                lLastZoneIndex = i;
            }
            else
            {
                break;
            }
        }
        return m_Zones[lLastZoneIndex];
    }

    protected override void Init()
    {
        MonoSingleton<ProgressionManager>.Instance.ZoneProgression.OnZoneUnlocked += OnZoneUnlocked;
    }

    public List<CombatCube> GetClosestCubes(int aAmount)
    {
        mCombatCubeList.Sort(SortCubeByDistance);
        return mCombatCubeList.GetRange(0, aAmount);
    }

    public Vector2 Get2DRelativePosBetweenBoundaries(GameObject aObject)
    {
        return new Vector2(
                Mathf.InverseLerp(m_MapBoundary_BottomLeft.position.x, m_MapBoundary_TopRight.position.x, aObject.transform.position.x),
                Mathf.InverseLerp(m_MapBoundary_BottomLeft.position.z, m_MapBoundary_TopRight.position.z, aObject.transform.position.z));
    }

    protected override void OnDestroy()
    {
        if (MonoSingleton<ProgressionManager>.IsInstantiated)
        {
            MonoSingleton<ProgressionManager>.Instance.ZoneProgression.OnZoneUnlocked -= OnZoneUnlocked;
        }

        MonoSingleton<AudioManager>.Instance.UnloadSoundBank(SoundBankToLoad); // Unload WorldMap SoundBank

        base.OnDestroy();
    }

    private int SortCubeByDistance(CombatCube aCube1, CombatCube aCube2)
    {
        float d1 = Vector3.Distance(m_Fortrex.transform.position, aCube1.transform.position);
        float d2 = Vector3.Distance(m_Fortrex.transform.position, aCube2.transform.position);

        if ((d1 - d2) > 0)
        {
            return 1;
        }
        else if ((d1 - d2) < 0)
        {
            return -1;
        }

        return 0;
    }

    public void RegisterCombatCube(CombatCube aCube)
    {
        mCombatCubeList.Add(aCube);
    }

    // Use this for initialization
    void Start()
    {
        m_IsReadyForTutorial = false;

        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();

        Camera.main.GetComponent<WorldCam>().GoToTarget();

        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.WorldMapHUD);

        MonoSingleton<AudioManager>.Instance.LoadSoundBank(SoundBankToLoad, OnWorldMapSoundBankLoaded); // Wait until SoundBank is loaded to mark the WorldMap as ready (for Tutorial)

        ScreenManager.OnLevelChange += OnLeaveWorldMap;

        m_FortrexUnitDriven = 0f;
        m_LastFortrexPosition = m_Fortrex.transform.position;

        MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InWorldMap.ToString());

        StartCoroutine(UpdateShowMissionConfirm());
    }


    void Update()
    {
        m_FortrexUnitDriven += (m_Fortrex.transform.position - m_LastFortrexPosition).magnitude;
        m_LastFortrexPosition = m_Fortrex.transform.position;
    }

    void OnLegoIdPopupClosed()
    {
        MonoSingleton<LegoIdManager>.Instance.LogIn();
    }

    void OnLeaveWorldMap(string aLevelName)
    {
        ScreenManager.OnLevelChange -= OnLeaveWorldMap;

        MonoSingleton<WorldMapManager>.Instance.SaveWorldMapState();
    }

    void OnWorldMapSoundBankLoaded(RData aLoadedSoundBank)
    {
        m_IsReadyForTutorial = true; // Ready after SoundBank is loaded

        // Will generate an OnUnlock event so the WorldMap will have the new tutorial on it
        UpdateWorldZones();
    }

    private void OnZoneUnlocked(EZone aUnlockedZone)
    {
        for (int i = 0; i < m_Zones.Count; ++i)
        {
            if (m_Zones[i].m_Zone == aUnlockedZone)
            {
                m_Zones[i].UpdateZone();

                StartCoroutine(UnlockNewZoneSequence(aUnlockedZone));
            }
        }
    }

    private IEnumerator UnlockNewZoneSequence(EZone aZone)
    {
        m_IsReadyForTutorial = false;

        string cameraAnim = string.Empty;

        WorldZone zone = null;
        for (int i = 0; i < m_Zones.Count; ++i)
        {
            if (m_Zones[i].m_Zone == aZone)
            {
                if (m_Zones[i].m_UnlockCameraAnimName != string.Empty)
                {
                    cameraAnim = m_Zones[i].m_UnlockCameraAnimName;
                }

                zone = m_Zones[i];
                break;
            }
        }

        if (zone != null)
        {
            m_CurrentWorldZoneUnlocked = zone;

            if (cameraAnim != string.Empty)
            {
                m_Fortrex.DisableControls();
                yield return StartCoroutine(SetupCameraAnimation(zone));
                m_Fortrex.EnableControls();
            }
            else if (m_CurrentWorldZoneUnlocked.m_ZoneRequirement != null)
            {
                if (m_CurrentWorldZoneUnlocked.m_ZoneRequirement.m_GateZone)
                {
                    m_CurrentWorldZoneUnlocked.m_ZoneRequirement.m_GateZone.OnGateUnlocked(false);
                }

                m_Fortrex.EnableControls();
            }
            else
            {
                Debug.Log("m_CurrentWorldZoneUnlocked not implemented in game : " + m_CurrentWorldZoneUnlocked.m_Zone);
            }
        }

        m_IsReadyForTutorial = true;

        yield return null;
    }

    private IEnumerator SetupCameraAnimation(WorldZone aZone)
    {
        WorldCam worldCam = Camera.main.GetComponent<WorldCam>();
        Camera.main.GetComponent<WorldCam>().OnCameraAnimationEvent += OnCameraAnimationEvent;
        worldCam.StartCameraAnimation(aZone.m_UnlockCameraAnimName);

        while (!worldCam.IsFollowingFortrex())
        {
            yield return null;
        }

        Camera.main.GetComponent<WorldCam>().OnCameraAnimationEvent -= OnCameraAnimationEvent;
    }

    private void OnCameraAnimationEvent(ECameraAnimEvent aECameraAnimEvent)
    {
        switch (aECameraAnimEvent)
        {
            case (ECameraAnimEvent.OpenZoneGate):
                // Clear Zone
                if (m_CurrentWorldZoneUnlocked.m_ZoneRequirement &&
                    m_CurrentWorldZoneUnlocked.m_ZoneRequirement.m_GateZone)
                {
                    m_CurrentWorldZoneUnlocked.m_ZoneRequirement.m_GateZone.OnGateUnlocked(false); // Without animation
                }
                break;
        }
    }

    public void SaveWorldMapState()
    {
        MonoSingleton<NavigationManager>.Instance.m_FortrexPos = m_Fortrex.transform.position;
    }

    public void UpdateWorldZones()
    {
        for (int i = 0; i < m_Zones.Count; ++i)
        {
            if (!m_Zones[i].Unlocked)
            {
                m_Zones[i].UpdateZone();
                if (m_Zones[i].Unlocked)
                {
                    MonoSingleton<ProgressionManager>.Instance.ZoneProgression.UnlockZone(m_Zones[i].m_Zone, true);
                }
            }
        }
    }

    public void ShowMissionConfirm(bool aShow, MissionData aFightData, GameObject aParent, ECombatCubeState aCubeState, TouchPointCube aTouchPointcube = null)
    {
        ShowConfirmStack lShowConfirmStack = new ShowConfirmStack();
        lShowConfirmStack.m_Show = aShow;
        lShowConfirmStack.m_FightData = aFightData;
        lShowConfirmStack.m_Parent = aParent;
        lShowConfirmStack.m_CubeState = aCubeState;
        lShowConfirmStack.m_TouchPointCube = aTouchPointcube;

        m_ShowConfirmStack.Add(lShowConfirmStack);
    }

    private IEnumerator UpdateShowMissionConfirm()
    {
        while (true)
        {
            for (int i=0; i<m_ShowConfirmStack.Count; ++i)
            {
                if (m_ShowConfirmStack[i].m_Show)
                {
                    Coroutine<UIScreen> screenLoad;
                    if (m_ShowConfirmStack[i].m_TouchPointCube != null)
                    {
                        screenLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.TouchpointConfirm, m_ShowConfirmStack[i].m_Parent, m_ShowConfirmStack[i].m_TouchPointCube);
                    }
                    else if (m_ShowConfirmStack[i].m_FightData.BattleLevelRequirement <= MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel)
                    {
                        if (m_ShowConfirmStack[i].m_CubeState == ECombatCubeState.STATE_COMPLETED)
                        {
                            screenLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.MissionCompletedConfirm, m_ShowConfirmStack[i].m_FightData, m_ShowConfirmStack[i].m_Parent);
                        }
                        else
                        {
                            screenLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.MissionConfirm, m_ShowConfirmStack[i].m_FightData, m_ShowConfirmStack[i].m_Parent);
                        }
                    }
                    else
                    {
                        screenLoad = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.MissionRequirement, m_ShowConfirmStack[i].m_FightData.BattleLevelRequirement.ToString(), m_ShowConfirmStack[i].m_Parent);
                    }

                    yield return screenLoad.coroutine;

                    LoadedScreenInfo screenInfo = new LoadedScreenInfo();
                    screenInfo.m_UIScreen = screenLoad.Value;
                    screenInfo.m_FightData = m_ShowConfirmStack[i].m_FightData;
                    screenInfo.m_TouchPointCube = m_ShowConfirmStack[i].m_TouchPointCube;
                    m_LoadedScreenInfo.Add(screenInfo);
                }
                else
                {
                    for (int j = 0; j < m_LoadedScreenInfo.Count; ++j)
                    {
                        if (m_LoadedScreenInfo[j].m_FightData != null && m_LoadedScreenInfo[j].m_FightData == m_ShowConfirmStack[i].m_FightData)
                        {
                            if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive &&
                                m_LoadedScreenInfo[j].m_FightData == MonoSingleton<TutorialManager>.Instance.GetCurrentTutorialMission())
                            {
                                MonoSingleton<TutorialManager>.Instance.ResetCurrentTutorialStep();
                            }

                              MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(m_LoadedScreenInfo[j].m_UIScreen);
                              m_LoadedScreenInfo.RemoveAt(j);
                              break;
                        }
                        else if (m_LoadedScreenInfo[j].m_TouchPointCube != null && m_LoadedScreenInfo[j].m_TouchPointCube == m_ShowConfirmStack[i].m_TouchPointCube)
                        {
                            MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(m_LoadedScreenInfo[j].m_UIScreen);
                            m_LoadedScreenInfo.RemoveAt(j);
                            break;
                        }
                    }
                }

                m_ShowConfirmStack.RemoveAt(i);
                --i;
            }

            yield return null;
        }
    }
}
