/*
 * Runs one combat scene from load to result screen, and keeps the knights, enemies, allies and
 * decoys that other combat code queries. The scene must be prepared first, so PrepareForScene,
 * SetIntroSequence and SetMissionData come before LoadingCompleted, which reads both the intro
 * sequence and the mission data. Setup then runs through a chain of callbacks: intro sequence,
 * knight selection (on screen or automatic), unloading of unpicked knights, an optional Fortrex
 * cutscene, spawning the first knight, and the intro move that re-enables pause. In battle, the
 * party's two knight slots swap on request or when the active one is KO'd, with shrink and grow
 * animations done in coroutines. A win or a loss waits, may run an end event, updates progression
 * and changes level to a result screen.
 */
#define ENABLE_CRITTERCISM

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;
using FrimaEngine.EnumMapper;

public class CombatManager : MonoSingleton<CombatManager>
{
	#region Members
	public GameObject m_PowerFocusCam;
	public CamFollowTarget m_StartCamera;
	public CamFollowTarget m_CameraCombatZone;
	public CamFollowTarget m_CameraNavigate;
	public float m_FirstTransitionDuration;
	public float m_SwitchKnightsTransitionDuration;
	public float m_StartCombatTransitionDuration;
	public float m_EndCombatTransitionDuration;
	public PhysicMaterial m_GroundPhysMat;
	public RData m_TryItNowMissionData;
	public GameObject m_WallCollider;
	public FortrexIntroContainer[] m_FortrexIntros;
	
	/// <summary>
	/// Set in LoadingCompleted from the instantiated CombatCamera prefab; PrepareForScene does not
	/// reset it.
	/// </summary>
	private CombatCamera m_CombatCamera;
	private Camera m_Camera;
	/// <summary>
	/// Created on first use by SetKnightFollowCam and reused for every later follow camera.
	/// </summary>
	private GameObject m_CameraTarget;

	private CombatHUD mCombatHUD;
	private AbstractIntroSequence mIntroSequence;
    /// <summary>
    /// Party order taken in KnightSelectionFinish; slot 0 spawns first and slots 0 and 1 are the
    /// two that swap.
    /// </summary>
    private ReadOnlyCollection<EKnightType> mPlayerSpawnOrder;
    /// <summary>
    /// Index into mKnightList and mPlayerSpawnOrder; it is 0 or 1 during a fight and -1 after
    /// UnloadFight.
    /// </summary>
    private int mControlledKnightIndex;
	/// <summary>
	/// Every registered enemy in the scene; visibility and ReturnEnemiesToPool work on this list,
	/// while pause, retargeting and knight switching use only mCombatZoneEnemyList.
	/// </summary>
	private List<CharacterController> mGlobalEnemyList = new List<CharacterController>();
	private List<CharacterController> mCombatZoneEnemyList = new List<CharacterController>();
	private List<CharacterController> m_AllyList = new List<CharacterController>();
	private List<KnightController> mKnightList = new List<KnightController>();
	private List<HitableObject> mDecoyList = new List<HitableObject>();
	private List<GameObject> mCombatZoneList = new List<GameObject>();
	private MissionData mMissionData;
	private int mFightLeft;
	private int m_MemoryBitsEarned;
	/// <summary>
	/// Non-null while a battle event's data is held; IsInBattleEvent reads this field.
	/// </summary>
	private RData mBattleEventData;
	private MissionEvent mCurrentBattleEvent;
	private bool mGameIsPaused;
	private bool mBattleIsPaused;
	private bool m_HasOneKnigthKO;
	/// <summary>
	/// When false, OnKnightGoKo returns at once, so a KO neither switches knights nor loses the
	/// fight.
	/// </summary>
	private bool m_CanSpawnNextKnight = true;
	private FortrexIntroCutscene m_PlayingIntro = null;
	private bool m_ShowLegoIdPopupOnWorldMap = false;

    public event System.Action OnKnightKo;
    public event System.Action OnFortrexAnimBegin;
    public event System.Action OnFortrexAnimCompleted;
    public event System.Action OnIntroAnimCompleted;
    public event System.Action OnKnightSelected;

    public event System.Action OnCombatWin;
    public event System.Action OnTutorialBattleFightLost;

	public event System.Action OnBattleEventDone;
	public event System.Action GamePaused;
	public event System.Action GameResumed;
    public event System.Action<KnightController> OnKnightSpawn;
    public event OnKnightSwitched KnightSwitched;
	#endregion Members

	#region MonoSingleton
	protected override void Init()
	{
		// Replaces the prefab reference with a scene instance parented to this manager and hidden,
		// so later code toggles one object instead of creating new ones.
		m_PowerFocusCam = Instantiate(m_PowerFocusCam, transform.position, Quaternion.identity) as GameObject;
		m_PowerFocusCam.transform.SetParent(transform);
		m_PowerFocusCam.SetActive(false);
	}
	#endregion MonoSingleton

	#region Loading Methods

	/// <summary>
	/// Resets per-battle state for a new scene; m_AllyList and the camera references are not
	/// touched here, and UnloadFight is what clears the ally list.
	/// </summary>
	public void PrepareForScene()
	{
		StopAllCoroutines();
		mCombatHUD = null;
		mIntroSequence = null;
		mGlobalEnemyList = new List<CharacterController>();
		mCombatZoneEnemyList = new List<CharacterController>();
		mKnightList = new List<KnightController>();
		mDecoyList = new List<HitableObject>();
		mPlayerSpawnOrder = null;
		mMissionData = null;
		mCombatZoneList = new List<GameObject>();
		// Starts at -1; SetMissionData adds one for each combat zone config with a fight, on top
		// of this value.
		mFightLeft = -1;
		m_MemoryBitsEarned = 0;
		mBattleEventData = null;
		mCurrentBattleEvent = null;
		mGameIsPaused = false;
		mBattleIsPaused = false;
		m_CanSpawnNextKnight = true;
		m_PlayingIntro = null;
		m_HasOneKnigthKO = false;
		mControlledKnightIndex = 0;
		MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.CombatDamageFX);
	}
	
	public void LoadingCompleted()
	{
		// The camera is loaded from Resources and kept through m_CombatCamera and m_Camera;
		// m_Camera is the first Camera found in its children.
		GameObject combatCam = Instantiate(Resources.Load("Combat/CombatCamera")) as GameObject;
		m_CombatCamera = combatCam.GetComponent<CombatCamera>();
		m_Camera = m_CombatCamera.GetComponentInChildren<Camera>();
		
		MonoSingleton<AudioManager>.Instance.StopMusic();
		MonoSingleton<GameAudioManager>.Instance.Play2DMusic(mMissionData.m_MissionIntroMusic.ToString());
		
		// Hide transition.
		MonoSingleton<LoadingTransitionManager>.Instance.HideTransition();

        // Subscribed before Play so the callback is in place when the pre-spawn part of the intro
        // ends.
        mIntroSequence.OnPreKnightSpawnSequenceDone += OnPreKnightSpawnSequenceDone;
        mIntroSequence.Play();

        if (OnFortrexAnimBegin != null) 
        {
            OnFortrexAnimBegin();
        }
	}

    /// <summary>
    /// Chooses how the party is formed once the intro reaches the point before knights spawn, then
    /// unsubscribes itself so a replay does not call it twice.
    /// </summary>
    private void OnPreKnightSpawnSequenceDone()
    {
        mIntroSequence.OnPreKnightSpawnSequenceDone -= OnPreKnightSpawnSequenceDone;

        // The selector screen opens only when at least two knights are unlocked and the mission
        // does not force one; on that path KnightSelectionFinish is not called here, and the rest
        // of setup waits for it.
        if (MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList().Count >= 2
            && MissionData.m_KnightSpecificBattle == EKnightType.None)
        {
            UIScreen knightSelectorScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.KnightSelectorScreen].m_Screen);

            knightSelectorScreen.gameObject.SetActive(true);
            knightSelectorScreen.gameObject.GetComponent<GraphicRaycaster>().enabled = true;
        }
        else
        {
            // Automatic party of one: the forced knight if the mission sets
            // m_KnightSpecificBattle, otherwise the first unlocked knight.
            MonoSingleton<ProgressionManager>.Instance.ClearParty();
            if (MissionData.m_KnightSpecificBattle == EKnightType.None)
            {
                MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList()[0]);
            }
            else {
                MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(MissionData.m_KnightSpecificBattle);
            }
            KnightSelectionFinish();
        }

        // Raised on both paths; on the selector path this happens as soon as the screen opens,
        // before any choice is made.
        if (OnFortrexAnimCompleted != null)
        {
            OnFortrexAnimCompleted();
        }
    }

    /// <summary>
    /// Takes the final party, frees assets of unlocked knights left out of it, prepares each party
    /// knight in the pool, records battle start and starts the intro cutscene for the first slot.
    /// </summary>
    public void KnightSelectionFinish()
    {
        mPlayerSpawnOrder = MonoSingleton<ProgressionManager>.Instance.GetParty();

        // Unload unused knights
        ReadOnlyCollection<EKnightType> unlockedList = MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList();
        for (int i = 0; i < unlockedList.Count; ++i)
        {
            // A knight in the party keeps its assets; each other unlocked knight has its visual
            // pool, sound bank, voice bank for the current language and extra preload pools
            // removed.
            if (mPlayerSpawnOrder.Contains(unlockedList[i]))
                continue;

            // Unload visual
            KnightData aKnightData = EKnightMap.GetKnightData(unlockedList[i]);
            MonoSingleton<FXManager>.Instance.RemoveCombatSpecificPool(aKnightData.m_VisualReference);

            // Unload sound bank
            MonoSingleton<CombatTransitionManager>.Instance.UnloadSoundBank(aKnightData.SoundBankToLoad);
            // The voice bank path is built from the knight type and the localization language
            // code, so it must match the same layout used when the bank was loaded.
            string bankDataPath = "Audio/SoundBanks/VO/Knight/" + unlockedList[i].ToString() + "/" + unlockedList[i].ToString() + "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;
            RData loadRData = RData.FromPath(bankDataPath, typeof(GameObject));
            MonoSingleton<CombatTransitionManager>.Instance.UnloadSoundBank(loadRData);

            // Unload specific pool
            List<PreloadingData> extraLoadingList = aKnightData.ToPreload;
            for (int j = 0; j < extraLoadingList.Count; ++j)
            {
                MonoSingleton<FXManager>.Instance.RemoveCombatSpecificPool(extraLoadingList[j].Object);
            }
        }

        StartCoroutine(ApplicationManager.ForceMemoryCleanup());

        // Entries equal to None are skipped, so mKnightList index i matches mPlayerSpawnOrder
        // index i only while no earlier slot is None.
        for (int i = 0; i < mPlayerSpawnOrder.Count; ++i)
        {
            if (mPlayerSpawnOrder[i] != EKnightType.None)
            {
                SetupSelectedKnight(mPlayerSpawnOrder[i]);
            }
        }

        // Reports the second knight as None when the party has only one slot.
        AnalyticsManager.BattleAnalytics.StartBattle(mMissionData.Id.ToString(), mPlayerSpawnOrder[0], mPlayerSpawnOrder.Count > 1 ? mPlayerSpawnOrder[1] : EKnightType.None);
        FortrexIntro(GetIntro(mPlayerSpawnOrder[0], MissionData.m_FortrexIntroType));
    }

    /// <summary>
    /// Shows the combat HUD with pause disabled, spawns the slot 0 knight at the intro start
    /// position and starts the intro move; pause comes back in OnInitializationSequenceDone.
    /// </summary>
    private void OnFortrexIntroEnd()
    {
        // m_PlayingIntro is null when no cutscene was found, since FortrexIntro then calls this
        // method directly.
        if (m_PlayingIntro != null)
            m_PlayingIntro.m_OnCutsceneEnd -= OnFortrexIntroEnd;

        mCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD;
        mCombatHUD.gameObject.SetActive(true);
        mCombatHUD.gameObject.GetComponent<GraphicRaycaster>().enabled = true;

        mCombatHUD.DisablePauseButton();

        if (mMissionData.m_IsWeeklyBoss)
            mCombatHUD.m_WeeklyBossScore.gameObject.SetActive(true);

        mControlledKnightIndex = 0;
        // The first knight is spawned without invulnerability.
        SpawnKnight(mPlayerSpawnOrder[0], mIntroSequence.KnightStartPos.position, false, true);

        MonoSingleton<EnemySpawnManager>.Instance.LoadingDone();

        // Run intro end sequence.
        mIntroSequence.PlayMoveKnights();
        mIntroSequence.OnSequenceCompleted += OnInitializationSequenceDone;

        if (OnKnightSelected != null) 
        {
            OnKnightSelected();
        }
    }

    /// <summary>
    /// Instantiates the cutscene at the player spawn point and waits for its end event; with no
    /// cutscene it goes straight to OnFortrexIntroEnd, so setup continues either way.
    /// </summary>
    private void FortrexIntro(GameObject aIntroToPlay)
    {
        if (aIntroToPlay == null)
        {
            OnFortrexIntroEnd();
            return;
        }

        GameObject fortrexIntro = GameObject.Instantiate<GameObject>(aIntroToPlay);
        fortrexIntro.transform.position = GetPlayerSpawnPoint();

        m_PlayingIntro = fortrexIntro.GetComponentInChildren<FortrexIntroCutscene>();
        m_PlayingIntro.m_OnCutsceneEnd += OnFortrexIntroEnd;
    }

    /// <summary>
    /// Returns the cutscene for the first m_FortrexIntros entry whose knight type matches; NoIntro,
    /// no matching entry or an unhandled type all give null.
    /// </summary>
    private GameObject GetIntro(EKnightType aKnightType, EFortrexIntroType aFortrexIntroType)
    {
        // Breadcrumb logged before the NoIntro check, so every request is recorded.
        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_CutSceneBC + aFortrexIntroType);

        if (aFortrexIntroType == EFortrexIntroType.NoIntro)
        {
            return null;
        }

        for (int i = 0; i < m_FortrexIntros.Length; i++)
        {
            if (m_FortrexIntros[i].m_KnightIntro == aKnightType)
            {
                switch (aFortrexIntroType)
                {
                    case EFortrexIntroType.Fortrex:
                        return m_FortrexIntros[i].m_FortrexIntroCutscene.target as GameObject;
                    case EFortrexIntroType.OnFoot:
                        return m_FortrexIntros[i].m_OnFootIntroCutscene.target as GameObject;
                    case EFortrexIntroType.KnightVehicle:
                        return m_FortrexIntros[i].m_KnightVehicleIntroCutscene.target as GameObject;
                    case EFortrexIntroType.CaveOfGloom:
                        return m_FortrexIntros[i].m_CaveOfGloomIntroCutscene.target as GameObject;
                    default:
                        Debug.Log("CombatManager::GetIntro() Default Case Reached something went horribly wrong!");
                        return null;
                }
            }
        }
        return null;
    }

	/// <summary>
	/// Ends setup: clears the intro sequence reference, so the intro cannot be driven again, and
	/// turns the pause button back on.
	/// </summary>
	void OnInitializationSequenceDone()
	{
		mIntroSequence.OnSequenceCompleted -= OnInitializationSequenceDone;
		mIntroSequence = null;
		mCombatHUD.EnablePauseButton();

        if (OnIntroAnimCompleted != null)
        {
            OnIntroAnimCompleted();
        }
	}

    /// <summary>
    /// Takes the knight from the combat pool, makes sure it has its data's controller class and
    /// PlayerKnightController, initializes it, registers it and its KO handler, then returns it to
    /// the pool hidden until SpawnKnight takes it again.
    /// </summary>
    private void SetupSelectedKnight(EKnightType aKnightType)
    {
        GameObject knight = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(aKnightType).m_VisualReference, FXManager.COMBAT_SPECIFIC);

        // Deactivated before components are added or initialized, so the knight stays inactive in
        // the pool.
        knight.SetActive(false);
        KnightController knightController = knight.GetComponent(EKnightMap.GetKnightData(aKnightType).CharacterScriptClass) as KnightController;
        if (knightController == null)
        {
            knightController = knight.AddComponent(EKnightMap.GetKnightData(aKnightType).CharacterScriptClass) as KnightController;
        }

        knightController.InitKnightController();

        mKnightList.Add(knightController);
        knightController.OnGoKo += OnKnightGoKo;

        if (knight.GetComponent<PlayerKnightController>() == null)
        {
            knight.AddComponent<PlayerKnightController>();
        }
        MonoSingleton<FXManager>.Instance.AddToPool(knight, FXManager.COMBAT_SPECIFIC);
    }

	/// <summary>
	/// Returns null when the index is outside the list, which is the case after UnloadFight sets it
	/// to -1 and empties the list.
	/// </summary>
	public KnightController GetControlledKnight()
	{
		return (mControlledKnightIndex < mKnightList.Count && mKnightList != null && mKnightList.Count > 0) ? mKnightList[mControlledKnightIndex] : null;
	}

    /// <summary>
    /// Takes the knight from the combat pool, places it facing world -X, and turns off its input;
    /// input is switched on later by the spawn animation in UpdateKnightSpawn.
    /// </summary>
    public void SpawnKnight(EKnightType aKnightType, Vector3 aPosition, bool aIsInvulnerable, bool aEnableController)
	{
        GameObject knight = MonoSingleton<FXManager>.Instance.GetFromPool(EKnightMap.GetKnightData(aKnightType).m_VisualReference, FXManager.COMBAT_SPECIFIC);

		knight.transform.position = aPosition;
        knight.transform.LookAt(knight.transform.position + Vector3.left, Vector3.up);

		KnightController knightController = knight.GetComponent<KnightController>();
		if (knightController != null)
		{
			if (aIsInvulnerable)
			{
				// Invulnerability lasts 4 seconds; it is used when a KO forces the switch.
				knightController.SetInvulnerable(4f);
			}

			knightController.IsListeningInput = false;

            if (OnKnightSpawn != null)
            {
                OnKnightSpawn(knightController);
            }
		}
		else
		{
			Debug.LogError("CombatManager::SpawnKnight. knightController == null...yall!!!");
		}
	}

	#endregion

	#region Knights Management

	/// <summary>
	/// Needs a controlled knight, since the breadcrumb reads its type before the swap coroutine
	/// starts.
	/// </summary>
	public void SwapKnights ()
	{
		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_SwitchKnightBC + GetControlledKnight().GetKnightType());
		StartCoroutine(UpdateSwapKnights());
	}

	/// <summary>
	/// Swap sequence: lock powers, move the current knight to a reachable spot, shrink it out,
	/// toggle the slot between 0 and 1, and spawn the other party knight at that spot.
	/// </summary>
	private IEnumerator UpdateSwapKnights ()
	{
        // Power buttons are unlocked at the end of UpdateKnightSpawn, so only when a next knight
        // is actually spawned.
        mCombatHUD.PowerHUD.SetPowerButtonsLocked(true);

        Vector3 hitPos = Vector3.zero;
		if (GetControlledKnight() != null)
		{
			GetControlledKnight().IsListeningInput = false;

			float knightMaxSize = 2f;

			// Padding of 2 keeps the spawn point away from the layer 20 hit; with no controlled
			// knight hitPos stays at the origin.
			hitPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(null, GetControlledKnight().gameObject.transform.position, knightMaxSize);
			GetControlledKnight().MoveTo(hitPos);
		}
		yield return StartCoroutine(DeSpawnCurrentKnight());

		// Only 0 and 1 toggle; any other index is left as is.
		if (mControlledKnightIndex == 0)
		{
			mControlledKnightIndex = 1;
		}
		else if (mControlledKnightIndex == 1)
		{
			mControlledKnightIndex = 0;
		}

        // A one-knight party, or a None slot, leaves no knight spawned after the despawn.
        if (mControlledKnightIndex < mPlayerSpawnOrder.Count && mPlayerSpawnOrder[mControlledKnightIndex] != EKnightType.None)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("Player_Switch_" + mPlayerSpawnOrder[mControlledKnightIndex], this.transform);
		    SpawnNextKnight(hitPos, false);
        }
	}

	/// <summary>
	/// Spawns the knight in the current slot, reports the switch, plays the switch FX on it, makes
	/// every combat-zone enemy pick a target again, and starts the grow-in animation.
	/// </summary>
	private void SpawnNextKnight(Vector3 aSpawnPosition, bool aIsInvulnerable)
	{
		SpawnKnight(mPlayerSpawnOrder[mControlledKnightIndex], aSpawnPosition, aIsInvulnerable, false);
		if (KnightSwitched != null)
		{
			// The previous knight is the other slot: with index 1, (1 + 1) % 2 = 0; this needs two
			// entries in mKnightList.
			KnightSwitched(mKnightList[(mControlledKnightIndex + 1) % 2], GetControlledKnight());
		}
		AnalyticsManager.BattleAnalytics.OnKnightSwitched(mPlayerSpawnOrder[mControlledKnightIndex]);

		FxKnightSwitch knightSwitch = MonoSingleton<FXManager>.Instance.PlayFX(GetControlledKnight().GetKnightData().m_SwitchKnightFX, 5.0f, FXManager.COMBAT_SPECIFIC).gameObject.GetComponent<FxKnightSwitch>();
		knightSwitch.Init(GetControlledKnight().VisualReference as KnightVisualReference);
		Transform knightTransform = GetControlledKnight().gameObject.transform;
		knightSwitch.gameObject.transform.position = knightTransform.position;

		for (int i = 0; i < mCombatZoneEnemyList.Count; i++)
		{
			(mCombatZoneEnemyList[i] as EnemyController).UpdateTarget();
		}

		StartCoroutine(UpdateKnightSpawn());
	}

	/// <summary>
	/// Keeps the knight flat on X and Z for one second, then grows it at 3.333 per second, so about
	/// 0.3 s to full size, before giving back input.
	/// </summary>
	private IEnumerator UpdateKnightSpawn()
	{
		//Hide Knight
		GetControlledKnight().transform.localScale = new Vector3(0f, 1f, 0f);
		yield return new WaitForSeconds(1f);

		//SpawnKnight
		float newScale = 0f;
		while (newScale < 1 )
		{
			GetControlledKnight().transform.localScale = new Vector3(newScale, 1f, newScale);
			// Scale goes up per frame by deltaTime, so the loop length follows time, not frame
			// count.
			newScale += Time.deltaTime * 3.333f;
			yield return null;
		}

		//Finish
		GetControlledKnight().transform.localScale = Vector3.one;
		GetControlledKnight().IsListeningInput = true;

		// The switch button is re-enabled only if the HUD still has a reserve knight, which is not
		// the case after a KO switch removed it.
		if (mCombatHUD.HasReservedKnight()){
			mCombatHUD.SetKnightsSwitchable(true);
		}

        mCombatHUD.PowerHUD.SetPowerButtonsLocked(false);
	}

	/// <summary>
	/// On KO, switches to the other slot if that knight exists with HP above zero; otherwise the
	/// fight is lost.
	/// </summary>
	private void OnKnightGoKo(KnightController aKnightController)
	{
		if (!m_CanSpawnNextKnight)
		{
			return;
		}

		m_HasOneKnigthKO = true;
		// Unsubscribed so further KO events from this knight do nothing.
		aKnightController.OnGoKo -= OnKnightGoKo;

		int nextKnightIndex = mControlledKnightIndex;

		if (nextKnightIndex == 0)
		{
			nextKnightIndex = 1;
		}
		else if (nextKnightIndex == 1)
		{
			nextKnightIndex = 0;
		}

		// Example: slot 0 KO'd with mKnightList holding two knights and slot 1 at 25 HP goes to
		// the switch; with one knight, Count 1 is not above 1 and the fight is lost.
		if (mKnightList.Count > nextKnightIndex && mKnightList[nextKnightIndex].HP > 0)
		{
            mCombatHUD.RemoveReserveKnight();
			StartCoroutine(UpdateKnightKOSwitch());
		}
		else
		{
			StartCoroutine(OnFightLost());
		}

        if (OnKnightKo != null)
        {
            OnKnightKo();
        }
	}

	/// <summary>
	/// Spawn position is taken before the despawn, so the next knight appears where the KO'd one
	/// stood.
	/// </summary>
	private IEnumerator UpdateKnightKOSwitch()
	{
		Vector3 spawnPosition = GetControlledKnight().transform.position;
		yield return StartCoroutine(DeSpawnCurrentKnight());

		if (mControlledKnightIndex == 0)
		{
			mControlledKnightIndex = 1;
		}
		else if (mControlledKnightIndex == 1)
		{
			mControlledKnightIndex = 0;
		}

		// Spawned invulnerable so it gets 4 seconds of protection on entry.
		SpawnNextKnight(spawnPosition, true);
	}

    /// <summary>
    /// Plays the switch-out FX on the current knight, waits 0.7 s for it, shrinks X and Z at 3.333
    /// per second (about 0.3 s) and returns the knight to the combat pool.
    /// </summary>
    private IEnumerator DeSpawnCurrentKnight()
	{
        // The FX lasts 3 seconds, longer than the 0.7 s wait plus the shrink.
        FxKnightSwitch knightSwitch = MonoSingleton<FXManager>.Instance.PlayFX(EFX.KNIGHT_SWITCH_OUT, 3.0f).gameObject.GetComponent<FxKnightSwitch>();
		knightSwitch.Init(GetControlledKnight().VisualReference as KnightVisualReference);
		Transform knightTransform = GetControlledKnight().gameObject.transform;
		knightSwitch.gameObject.transform.position = knightTransform.position;

		//Wait for fx to activate
		yield return new WaitForSeconds(0.7f);

		//Hide
		float newScale = 1f;
		while (newScale > 0)
		{
			knightTransform.localScale = new Vector3(newScale, 1f, newScale);
			newScale -= Time.deltaTime * 3.333f;
			yield return null;
		}

        MonoSingleton<FXManager>.Instance.AddToPool(GetControlledKnight().gameObject, FXManager.COMBAT_SPECIFIC);
	}

	/// <summary>
	/// Set to true by ShowWinScreen on the first completion of a normal mission that asks for the
	/// popup.
	/// </summary>
	public bool ShowPopupOnWorldMap 
	{
		set
		{
			m_ShowLegoIdPopupOnWorldMap = value;
		}
		get
		{
			return m_ShowLegoIdPopupOnWorldMap;
		}
	}
	#endregion

	/// <summary>
	/// Both damage helpers play a pooled floating text for 2.5 s at a uniform scale (default 0.02);
	/// this one uses the damage-dealt FX and ShowFriendlyDamage the damage-taken FX.
	/// </summary>
	public void ShowDamage(Vector3 aPos, string aDamageText, Color aColor, float aScale = 0.02f)
	{
		FloatingText ft = MonoSingleton<FXManager>.Instance.PlayFX(EFX.DAMAGE_TEXT, 2.5f).GetComponent<FloatingText>();

		ft.transform.localScale = new Vector3(aScale, aScale, aScale);
		ft.Init(aDamageText, aPos, aColor);
	}

	public void ShowFriendlyDamage(Vector3 aPos, string aDamageText, Color aColor, float aScale = 0.02f)
	{
		FloatingText ft = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FLOATING_TEXT_DAMAGE_TAKEN, 2.5f).GetComponent<FloatingText>();

		ft.transform.localScale = new Vector3(aScale, aScale, aScale);
		ft.Init(aDamageText, aPos, aColor);
	}

	public void DisplayBossHUD(EnemyController aBoss)
	{
		mCombatHUD.DisplayBossHUD(aBoss);
	}

	public void AddEarnedMemoryBits(int aMemoryBits)
	{
		m_MemoryBitsEarned += aMemoryBits;
	}

	/// <summary>
	/// Points both parts of the follow target at the shared navigation target with LOW priority;
	/// aCamPriority is only passed to MoveToFollowTarget on the main camera's parent CombatCamera.
	/// </summary>
	public void SetKnightFollowCam(CamFollowTarget aCamFollowTarget, float aDuration, CAM_PRIORITY aCamPriority = CAM_PRIORITY.LOW)
	{
		if (m_CameraTarget == null) 
		{
			m_CameraTarget = new GameObject("NavigateCamTarget");
			m_CameraTarget.AddComponent<NavigationCameraTarget>();
		}
		aCamFollowTarget.m_Ori.m_Target = m_CameraTarget.transform;
		aCamFollowTarget.m_Pos.m_Target = m_CameraTarget.transform;
		aCamFollowTarget.m_Ori.m_Priority = CAM_PRIORITY.LOW;
		aCamFollowTarget.m_Pos.m_Priority = CAM_PRIORITY.LOW;
		Camera.main.transform.parent.GetComponent<CombatCamera>().MoveToFollowTarget(aCamFollowTarget, aDuration, aCamPriority);
	}

	/// <summary>
	/// True when a ray from the controlled knight to aPos hits nothing on layer 20 within that
	/// distance.
	/// </summary>
	public bool IsPositionInsideArena(Vector3 aPos)
	{
		Vector3 cur = GetControlledKnight().transform.position;

		Ray ray = new Ray(cur, aPos - cur);
		float maxDistance = Vector3.Distance(aPos, cur);
		int layerMask = 1 << 20;
		return !Physics.Raycast(ray, maxDistance, layerMask);
	}

	/// <summary>
	/// Returns aPos unchanged when the path from the controlled knight is clear on layer 20;
	/// otherwise pulls it back toward the knight by the object's larger X/Z size, the overshoot
	/// past the hit, 0.5 and aPadding.
	/// </summary>
	public Vector3 GetClosestPositionInArenaForObject(Collider aObjectCollider, Vector3 aPos, float aPadding = 0)
	{
		Vector3 cur = GetControlledKnight().transform.position;

		Ray ray = new Ray(cur, aPos - cur);
		float maxDistance = Vector3.Distance(aPos, cur);
		RaycastHit hitInfo;
		int layerMask = 1 << 20;
		if (Physics.Raycast(ray, out hitInfo, maxDistance, layerMask))
		{
			//Calculate the new position with clues
			float sizeCorrection = 0f;

			//Object
			if (aObjectCollider != null)
			{
				Bounds objectBounds = aObjectCollider.bounds;
				sizeCorrection += Mathf.Max(objectBounds.size.x, objectBounds.size.z);
			}

			//Hit Padding
			Vector3 hitPos = hitInfo.point;
			hitPos.y = 0f;
			Vector3 aimedPos = aPos;
			aimedPos.y = 0f;
			// Overshoot is measured flat on Y so height does not change it.
			sizeCorrection += Vector3.Distance(hitPos, aimedPos);

			//Additionnal Padding
			sizeCorrection += 0.5f;
			sizeCorrection += aPadding;

			Vector3 fromHit = cur - hitPos;
			fromHit.Normalize();

			// Example: knight at (0,0,0), aPos (10,0,0), hit at (8,0,0), no collider, padding 0
			// gives 2 + 0.5 = 2.5 and the result (7.5,0,0); with padding 2 it is (5.5,0,0).
			return aPos + (fromHit * sizeCorrection);
		}
		else
		{
			return aPos;
		}
	}

	#region Game and Battle Pause/Resume
	/// <summary>
	/// Game pause covers SFX, analytics and listeners; character and spawn pause are handled by
	/// PauseBattle.
	/// </summary>
	public void OnGamePaused()
	{
		mGameIsPaused = true;
		MonoSingleton<AudioManager>.Instance.PauseCategory("SFX");
		AnalyticsManager.BattleAnalytics.PauseBattle();
        if (GamePaused != null)
        {
            GamePaused();
        }
	}
	
	public void OnGameResumed()
	{
		mGameIsPaused = false;
		MonoSingleton<AudioManager>.Instance.UnPauseCategory("SFX");
		AnalyticsManager.BattleAnalytics.UnpauseBattle();
        if (GameResumed != null)
        {
            GameResumed();
        }
	}

	/// <summary>
	/// Pauses combat-zone enemies and knights; enemy spawning is paused only when asked, while
	/// ResumeBattle always resumes it.
	/// </summary>
	public void PauseBattle(bool aPauseEnemySpawn = false)
	{
		mBattleIsPaused = true;

		foreach (CharacterController controller in mCombatZoneEnemyList)
		{
			controller.SetPaused(true);
		}
		foreach (KnightController controller in mKnightList)
		{
			controller.SetPaused(true);
		}
		if (aPauseEnemySpawn)
		{
			MonoSingleton<EnemySpawnManager>.Instance.PauseEnemySpawning();
		}
	}

	/// <summary>
	/// Uses the global enemy list, so enemies outside the current combat zone are hidden or shown
	/// too.
	/// </summary>
	public void SetCharactersVisible(bool aValueEnemy, bool aValueKnight, bool aKnightSelectedVFX = false)
	{
		foreach (CharacterController controller in mGlobalEnemyList)
		{
			controller.SetVisible(aValueEnemy);
		}
        foreach (KnightController controller in mKnightList)
		{
            controller.SetVisible(aValueKnight, aKnightSelectedVFX);
        }
	}

	/// <summary>
	/// The loop ends only if ReturnToPool takes the character out of mGlobalEnemyList, since
	/// nothing here removes it.
	/// </summary>
	public void ReturnEnemiesToPool()
	{
		while(mGlobalEnemyList.Count > 0)
		{
			CharacterController character = mGlobalEnemyList[0];
			character.GetEnemyController().ReturnToPool(true);
		}
	}

	public void ResumeBattle()
	{
		mBattleIsPaused = false;

		foreach (CharacterController controller in mCombatZoneEnemyList)
		{
			controller.SetPaused(false);
		}
		foreach (KnightController controller in mKnightList)
		{
			controller.SetPaused(false);
		}
		MonoSingleton<EnemySpawnManager>.Instance.ResumeEnemySpawning();
	}
	#endregion Game and Battle Pause/Resume

	#region Decoy Register Methods
	/// <summary>
	/// Each combat-zone enemy picks a target again so the new decoy is considered; UnregisterDecoy
	/// does not trigger this.
	/// </summary>
	public void RegisterDecoy(HitableObject aDecoy)
	{
		mDecoyList.Add(aDecoy);

		for (int j = mCombatZoneEnemyList.Count - 1; j >= 0; j--)
		{
			(mCombatZoneEnemyList[j] as EnemyController).UpdateTarget();
		}
	}
	
	public void UnregisterDecoy(HitableObject aDecoy)
	{
		mDecoyList.Remove(aDecoy);
	}
	#endregion Decoy Register Methods

	#region Enemy Register Methods
	/// <summary>
	/// Duplicates are ignored, so registering twice is harmless.
	/// </summary>
	public void RegisterGlobalEnemy(CharacterController aEnemy)
	{
		if(mGlobalEnemyList.Contains(aEnemy))
		{
			return;
		}
		mGlobalEnemyList.Add(aEnemy);
	}
	
	public void UnregisterGlobalEnemy(CharacterController aEnemy)
	{
		mGlobalEnemyList.Remove(aEnemy);
	}
	
	/// <summary>
	/// Duplicates are ignored here as well.
	/// </summary>
	public void RegisterEnemy(CharacterController aEnemy)
	{
		if(mCombatZoneEnemyList.Contains(aEnemy))
		{
			return;
		}
		mCombatZoneEnemyList.Add(aEnemy);
	}

	/// <summary>
	/// Moves the character from the combat-zone enemy list to the ally list, then retargets the
	/// remaining enemies; the ally list has no duplicate check.
	/// </summary>
	public void RegisterEnemyAsAlly(CharacterController aEnemy)
	{
		if(mCombatZoneEnemyList.Contains(aEnemy))
		{
			UnregisterEnemy(aEnemy);
		}

		m_AllyList.Add(aEnemy);
		for (int j = mCombatZoneEnemyList.Count - 1; j >= 0; j--)
		{
			(mCombatZoneEnemyList[j] as EnemyController).UpdateTarget();
		}
	}

	public void UnregisterEnemy(CharacterController aEnemy)
	{
		mCombatZoneEnemyList.Remove(aEnemy);
	}

	/// <summary>
	/// Retargets combat-zone enemies after removal so none keeps aiming at the former ally.
	/// </summary>
	public void UnregisterEnemyAsAlly(CharacterController aEnemy)
	{
		m_AllyList.Remove(aEnemy);
		for (int j = mCombatZoneEnemyList.Count - 1; j >= 0; j--)
		{
			(mCombatZoneEnemyList[j] as EnemyController).UpdateTarget();
		}
	}
	#endregion Enemy Register Methods

	#region Combat End
	public void OnFightWon()
	{
		StartCoroutine(DelayFightWon());
	}
	
	/// <summary>
	/// Waits 5 s except during the tutorial's chest-open step, then runs the mission end event if
	/// it has a non-empty name; otherwise OnCombatWin listeners take over, or ShowWinScreen runs
	/// when there are none.
	/// </summary>
	private IEnumerator DelayFightWon()
	{
		if (!MonoSingleton<TutorialManager>.Instance.IsTutorialActive || MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() != ETutorialStep.Mission1ChestOpen)
		{
			yield return new WaitForSeconds(5f);
		}
		
		if (mMissionData.m_MissionEndEvent != null)
		{
			MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_CutSceneBC + mMissionData.m_MissionEndEvent.name);
		}
		
		if(mMissionData.m_MissionEndEvent != null && mMissionData.m_MissionEndEvent.name != string.Empty)
		{
			StartCoroutine(RunEndingBattleMissionEvent(mMissionData.m_MissionEndEvent));
		}
		else
		{
            if (OnCombatWin == null) // no show win
            {
                ShowWinScreen();
            }
            else // if any win scren handle
            {
                OnCombatWin();
            }
        }
    }

    /// <summary>
    /// Records completion, random or normal, then leaves for the win result screen; listeners of
    /// OnCombatWin must call it themselves.
    /// </summary>
    public void ShowWinScreen()
    {
        if (mMissionData.m_IsRandomBattle)
        {
            // set random mission completed
            MonoSingleton<ProgressionManager>.Instance.CompleteRandomMission(mMissionData.Id);
        }
        else // normal battle
        {
            // Checked before CompleteMission, so the popup flag is set only the first time this
            // mission is won.
            if (!MonoSingleton<ProgressionManager>.Instance.IsMissionCompleted(mMissionData.Id))
            {
                m_ShowLegoIdPopupOnWorldMap = mMissionData.m_ShowLegoPopup;
            }
            // set mission completed
            MonoSingleton<ProgressionManager>.Instance.CompleteMission(mMissionData.Id, mMissionData.MissionOrder);
        }
        EndToWinScreen();
    }

    /// <summary>
    /// Waits 2 s, loads the event data and launches its MissionEvent; the end callback then goes on
    /// to the win flow.
    /// </summary>
    private IEnumerator RunEndingBattleMissionEvent(RData aMissionEvent)
	{
		yield return new WaitForSeconds(2);
		yield return aMissionEvent.Load();
		
		mBattleEventData = aMissionEvent;
		
		GameObject missionEvent = Instantiate(aMissionEvent.target) as GameObject;
		mCurrentBattleEvent = missionEvent.GetComponent<MissionEvent>();
		mCurrentBattleEvent.OnEventDone += OnEndingBattleMissionEvent;
		mCurrentBattleEvent.Launch();
	}
	
	private void OnEndingBattleMissionEvent()
	{
		mCurrentBattleEvent.OnEventDone -= OnEndingBattleMissionEvent;
		mCurrentBattleEvent = null;
		// The data is disposed but mBattleEventData keeps its reference, so IsInBattleEvent still
		// returns true afterward.
		mBattleEventData.Dispose();

        if (OnCombatWin == null) // no show win
        {
            ShowWinScreen();
        }
        else // if any win scren handle
        {
            OnCombatWin();
        }
    }
	
	private void EndToWinScreen()
	{
        // Reports the controlled knight's HP, so a controlled knight must still exist at this
        // point.
        AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.Win, GetControlledKnight().HP);
        Messenger.Broadcast(EventConstants.ON_COMBAT_END);
        ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen);
        MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Resultscreen, true, new ScreenInfo(EScreen.CombatResultScreenWin, mMissionData), false, false, true);
	}
	#endregion Combat End

	#region Combat Reset

	/// <summary>
	/// Public coroutine; callers must run it through StartCoroutine. It locks every knight with
	/// maximum-priority crowd control, despawns the current one, raises the tutorial loss event and
	/// moves to the lose screen.
	/// </summary>
	public IEnumerator OnFightLost()
	{
		Messenger.Broadcast(EventConstants.ON_COMBAT_END);
		AnalyticsManager.BattleAnalytics.EndBattle(EBattleResult.Lose, 0);
		for (int i = 0; i < mKnightList.Count; ++i)
		{
			mKnightList[i].GetCrowdControlled(new CrowdControlledInfo("FightEnd", null, ECrowdControlPriority.MAX, null));
		}
		
		yield return StartCoroutine(DeSpawnCurrentKnight());
		
		if (OnTutorialBattleFightLost != null)
		{
			OnTutorialBattleFightLost();
		}
		
		StartCoroutine(EndToLoseScreen());
	}
	
	/// <summary>
	/// Hides the HUD, waits 3 s, pauses characters, then goes to power collection when in the
	/// TryPower scene and to the lose result screen otherwise.
	/// </summary>
	private IEnumerator EndToLoseScreen()
	{
		ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen);
		yield return new WaitForSeconds(3f);
		PauseBattle();
		
		MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();
		
		if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower)
		{
			ScreenInfo openScreenInfo = new ScreenInfo(EScreen.PowerCollectionScreen);
			MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.PowerCollection, true, openScreenInfo);
		}
		else
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.Resultscreen, true, new ScreenInfo(EScreen.CombatResultScreenLose, mMissionData), false, false, true);
		}
	}
	
	#endregion Combat Reset

	#region Events

	public void RunBattleEvent(RData aBattleEvent)
	{
		StartCoroutine(LoadAndLaunchBattleEvent(aBattleEvent));
	}
	
	/// <summary>
	/// Loads only when not already loaded, then instantiates and launches the event.
	/// </summary>
	private IEnumerator LoadAndLaunchBattleEvent(RData aBattleEvent)
	{
		if (!aBattleEvent.IsLoaded)
		{
			yield return aBattleEvent.Load();
		}
		
		mBattleEventData = aBattleEvent;
		
		GameObject missionEvent = Instantiate(aBattleEvent.target) as GameObject;
		mCurrentBattleEvent = missionEvent.GetComponent<MissionEvent>();
		mCurrentBattleEvent.OnEventDone += OnBattleEventCompleted;
		mCurrentBattleEvent.Launch();
	}
	
	/// <summary>
	/// Clears mBattleEventData so IsInBattleEvent becomes false before listeners run.
	/// </summary>
	private void OnBattleEventCompleted()
	{
		mBattleEventData.Dispose();
		mBattleEventData = null;
		mCurrentBattleEvent.OnEventDone -= OnBattleEventCompleted;

        if (OnBattleEventDone != null)
        {
		    OnBattleEventDone();
        }
	}
	#endregion Events

	#region Close Methods

	/// <summary>
	/// Clears per-fight lists except mGlobalEnemyList; afterwards GetControlledKnight returns null.
	/// </summary>
	public void UnloadFight()
	{
		mCombatZoneEnemyList.Clear();
		m_AllyList.Clear();
		mKnightList.Clear();
		mDecoyList.Clear();
		mCombatZoneList.Clear();
		mControlledKnightIndex = -1;
		mCombatHUD = null;
	}
	#endregion Close Methods

	#region Getters & Setters

	public int EarnedMemoryBits
	{
		get
		{
			return m_MemoryBitsEarned;
		}
	}

	public bool IsInBattleEvent {
		get {
			return mBattleEventData != null;
		}
	}

	public CombatZoneEntrance Entrance {get;set;}

	public bool CanSpawnNextKnight
	{
		set
		{
			m_CanSpawnNextKnight = value;
		}
	}

    public MissionData MissionData
    {
        get
        {
            return mMissionData;
        }
    }
	
	public bool IsGamePaused()
	{
		return mGameIsPaused;
	}
	
	public bool IsBattlePaused()
	{
		return mBattleIsPaused;
	}
	
	public List<HitableObject> GetDecoyList()
	{
		return mDecoyList;
	}
	
	public List<KnightController> GetKnightList()
	{
		return mKnightList;
	}
	
	public List<CharacterController> GetEnemyList()
	{
		return mCombatZoneEnemyList;
	}
	
	public List<CharacterController> GetGlobalEnemyList()
	{
		return mGlobalEnemyList;
	}

	public List<CharacterController> GetAllyList()
	{
		return m_AllyList;
	}
	
	public CombatHUD GetCombatHUD()
	{
		return mCombatHUD;
	}

	public bool HasOneKnigthKO
	{
		get
		{
			return m_HasOneKnigthKO;
		}
	}

    /// <summary>
    /// With party count 1 or less there is no reserve; otherwise returns the other slot, e.g. index
    /// 0 gives slot 1.
    /// </summary>
    public EKnightType GetReserveKnightType()
    {
        if (MonoSingleton<ProgressionManager>.Instance.GetPartyCount() <= 1)
        {
            return EKnightType.None;
        }
        return mPlayerSpawnOrder[(mControlledKnightIndex + 1) % 2];
	}

	public void SetIntroSequence(AbstractIntroSequence aIntroSequence)
	{
		mIntroSequence = aIntroSequence;
	}

	public CombatCamera GetCombatCamera
	{
		get
		{
			return m_CombatCamera;
		}
	}

	public Camera GetCamera
	{
		get
		{
			return m_Camera;
		}
	}

	public CombatHUD CombatHUD
	{
		get
		{
			return mCombatHUD;
		}
	}

	/// <summary>
	/// Returns the position of the GameObject whose CombatZone matches, or -1 when none does.
	/// </summary>
	public int GetCombatZoneIndex(CombatZone aCombatZone)
	{
		for (int i = 0; i < mCombatZoneList.Count; i++)
		{
			if (mCombatZoneList[i].GetComponent<CombatZone>() == aCombatZone)
			{
                return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Counts configs with a fight into mFightLeft, added to its current value.
	/// </summary>
	public void SetMissionData(MissionData aMissionData)
	{
		mMissionData = aMissionData;
		for (int i = mMissionData.m_CombatZoneConfigList.Count - 1; i >= 0; i--)
		{
			if (mMissionData.m_CombatZoneConfigList[i].HasFight())
			{
				mFightLeft++;
			}
		}
	}

	public void SetCombatZoneList(List<GameObject> aCombatZoneList)
	{
		mCombatZoneList = aCombatZoneList;
	}

	/// <summary>
	/// An index outside the list throws ArgumentOutOfRangeException, since there is no range check.
	/// </summary>
	public CombatZone GetCombatZoneAtIndex(int aIndex)
	{
		return mCombatZoneList[aIndex].GetComponent<CombatZone>();
	}
	
	/// <summary>
	/// Without an Entrance this logs and returns the origin, so the cutscene spawns there.
	/// </summary>
	public Vector3 GetPlayerSpawnPoint()
	{
		if (Entrance == null)
		{
			Debug.Log("GetPlayerSpawnPoint error");
			return Vector3.zero;
		}
		return Entrance.m_CharacterSpawnPoint.transform.position;
	}

	#endregion Getters & Setters
}
