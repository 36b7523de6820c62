/*
 * Drives the game's tutorial: a main sequence of steps played in list order, and single steps
 * started on demand by their ETutorialStep key. Two startup signals, the arrow screen loaded and
 * the dialog manager ready, must both arrive before StartTutorial can run. Each main step is
 * loaded from its RData, initialized, begun once it reports itself initialized, and on completion
 * the index advances, the next step loads and the game saves. Battle steps add hooks on level
 * change and fight loss. Several methods move the index backwards to replay a step with normal
 * progression turned off.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;

public class TutorialManager : MonoSingleton<TutorialManager>
{
	/// <summary>
	/// -1 means no debug start. StartTutorial jumps to it only when cheats are on. Values above 0
	/// also make SetInitialPower unlock INITIAL_POWER and make IsInDevelopmentMode true.
	/// </summary>
	public int StartDebugIndex = -1;
	
	private const int INIT_STEP_COUNT = 2; //TutorialArrowScreen & DialogScreen
	private const string WORLD_MAP_LEVEL = "WorldMap";
	private const string MISSION_CUBE_GAME_OBJECT_TAG = "MissionWorldMapMarker";
	
	public event Action OnTutorialCompleted;
	
	public RData[] TutorialStepList;
	public RData[] m_SingleTutorialStepList;

	private bool mIsTutorialActive = false;
	private bool mCanStartTutorial = false;
	private TutorialArrowScreen mTutorialArrow;
	private int mInitStepDone = 0;
	/// <summary>
	/// -1 means the main sequence has not started, and StartTutorial turns it into 0. A value equal
	/// to TutorialStepList.Length means the sequence is finished.
	/// </summary>
	private int mCurrentTutorialStepIndex = -1;

	private RData mCurrentTutorialStepData;
	private RData mCurrentSingleTutorialStepData;

	private AbstractTutorialStep mCurrentTutorialStep;
	private AbstractTutorialStep mCurrentSingleTutorialStep;
	
	/// <summary>
	/// When false, the next step loaded is played even if it is marked SkipInNormalProgression.
	/// LoadAndStartCurrentTutorialStep sets it back to true right after that check, so a false
	/// value lasts for one load only.
	/// </summary>
	private bool mIsNormalProgression = true;

	private List<ETutorialStep> m_CompletedSingleTutorialStep;

	/// <summary>
	/// Filled at Init from m_SingleTutorialStepList and keyed by each asset's TutorialStep, so
	/// single steps can be started by key alone.
	/// </summary>
	private Dictionary<ETutorialStep, RData> m_SingleTutorialStepByTutorialStep = new Dictionary<ETutorialStep, RData>();

    public static EPower INITIAL_POWER = EPower.STRONGHOLD_OF_RESOLUTION;

    /// <summary>
    /// Call when a main tutorial step is completed
    /// </summary>
    public event Action<ETutorialStep> OnTutorialStepCompleted;

    /// <summary>
    /// Call when a single tutorial step is completed
    /// </summary>
    public event Action<ETutorialStep> OnSingleTutorialStepCompleted;

    /// <summary>
    /// Return the list of completed single tutorial step
    /// </summary>
    public ReadOnlyCollection<ETutorialStep> CompletedSingleTutorialStep { get { return m_CompletedSingleTutorialStep.AsReadOnly(); } }

    /// <summary>
    /// The completed list is created before anything can query it. The lookup is built by a
    /// coroutine over several frames, since each asset may first need loading.
    /// </summary>
    protected override void Init()
    {
        m_CompletedSingleTutorialStep = new List<ETutorialStep>();
        this.StartCoroutine(PrepareSingleTutorialStepByTutorialStep());
    }

    protected IEnumerator PrepareSingleTutorialStepByTutorialStep()
    {
        foreach (RData tutorialStepData in m_SingleTutorialStepList)
        {
            if (!tutorialStepData.IsLoaded)
            {
                yield return tutorialStepData.Load();
            }
			
			AbstractTutorialStep tutorialStep = (AbstractTutorialStep)tutorialStepData.target;
            // Dictionary.Add throws when a key is already present, so two assets with the same
            // TutorialStep stop the loop at the second one.
            m_SingleTutorialStepByTutorialStep.Add(tutorialStep.TutorialStep, tutorialStepData);
			
			// The asset is released once its key is read. LoadCurrentSingleTutorialStep loads it
			// again when IsLoaded is false.
			tutorialStepData.Dispose();
        }
    }

    public void LoadTutorialScreen()
    {
        // OnInitStepDone counts two independent signals: the end of this arrow load and the
        // DialogManager's OnDialogReady event.
        StartCoroutine(LoadTutorialArrow());
		//Come back after DialoManager init
		MonoSingleton<DialogManager>.Instance.OnDialogReady += OnInitStepDone;
    }

	IEnumerator LoadTutorialArrow()
	{
	    Coroutine<UIScreen> tutorialArrowLoadCoroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.TutorialArrow].m_Screen, EScreenMap.Value[EScreen.TutorialArrow].m_Layer);
	    yield return tutorialArrowLoadCoroutine.coroutine;
	    
	    mTutorialArrow = tutorialArrowLoadCoroutine.Value as TutorialArrowScreen;
		// The arrow screen stays hidden until a marker method shows it.
		mTutorialArrow.Hide();
		
		OnInitStepDone();
	}

	private void OnInitStepDone()
	{
		mInitStepDone++;
		
		// The test is for equality, so the flag turns true on the second signal and any further
		// signal leaves it unchanged.
		if(mInitStepDone == INIT_STEP_COUNT)
		{
			mCanStartTutorial = true;
		}
	}
	
    /// <summary>
    /// Returns false only when the index is already at or past the last step. When init is not
    /// done, nothing happens and it still returns true.
    /// </summary>
    public bool StartTutorial()
	{
		if(mCanStartTutorial)
		{
			mIsTutorialActive = true;
			
			// Debug path: jump to StartDebugIndex, reset power progression and empty the
			// inventory.
			if(CheatManagerNex.IsCheatActive && StartDebugIndex != -1)
			{
				mCurrentTutorialStepIndex = StartDebugIndex;
				SetInitialPower();
				
				MonoSingleton<InventoryManager>.Instance.Clear();
			}
			
			if(mCurrentTutorialStepIndex >= TutorialStepList.Length)
			{
				mIsTutorialActive = false;
				return false;
			}
		    
		    if (mCurrentTutorialStepIndex < 0)
		    {
		        mCurrentTutorialStepIndex = 0;
		        MonoSingleton<InventoryManager>.Instance.Clear();
		    }

		    // These thresholds restore state from the index. Starting at 0 resets powers and
		    // refills scan energy; below 4 the initial power is unlocked again; up to 5 the charge
		    // attack stays locked. For example, resuming at 3 unlocks the power and locks the
		    // charge attack without clearing progression, while resuming at 6 does none of these.
		    if (mCurrentTutorialStepIndex < 1)
		    {
		        SetInitialPower();
		        ProgressionManager.PowerProgressionManager.ScanEnergy = ProgressionManager.PowerProgressionManager.ScanEnergyMax;
		    }
		    
		    if (mCurrentTutorialStepIndex < 4)
		    {
		    	PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(TutorialManager.INITIAL_POWER);
		        ProgressionManager.PowerProgressionManager.UnlockPower(TutorialManager.INITIAL_POWER, 0);
		    }
		    
		    if (mCurrentTutorialStepIndex <= 5)
		    {
		    	MonoSingleton<ProgressionManager>.Instance.LockChargeAttackForTutorial();
		    }
		    
		    //To prepare mCurrentTutorialStep
		    CoroutineManager.Instance.StartCoroutine(LoadAndStartCurrentTutorialStep());
        }
		
		return true;
	}
    
    /// <summary>
    /// The current step is disposed only while the tutorial is active. The completed single steps
    /// are cleared either way.
    /// </summary>
    public void ResetTutorial()
	{
		if(mIsTutorialActive)
		{
			mCurrentTutorialStep.Dispose();
			mCurrentTutorialStep = null;
            
		    mIsTutorialActive = false;
		    mCurrentTutorialStepIndex = -1;
        }
        
        m_CompletedSingleTutorialStep.Clear();
    }
	
	public TutorialArrowScreen GetTutorialArrow()
	{
		return mTutorialArrow;
	}
	
	public bool IsTutorialActive
	{
		get { return mIsTutorialActive; }
	}
    
    public bool HasSingleTutorialActive { get { return this.mCurrentSingleTutorialStepData != null; } }
	
	/// <summary>
	/// Requires LoadTutorialScreen to have finished, because only LoadTutorialArrow sets
	/// mTutorialArrow.
	/// </summary>
	public void ShowTutorialArrow(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Up, float aOffset = 0.0f)
	{
		mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		mTutorialArrow.ShowOnlyArrow();
	}
	
	public void ShowTutorialArrowAndTouchScreenMarker(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Up, float aOffset = 0.0f)
	{
		mTutorialArrow.SetTargetAndShow(aObject, aObjectCamera, aOrientation, aOffset);
	}
	
	public void ShowTutorialScreenTouchMarker(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Up, float aOffset = 0.0f)
	{
		mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
		mTutorialArrow.ShowOnlyScreenTouch(false);
	}

    public void ShowTutorialScreenTouchMarkerWithHand(Transform aObject, Camera aObjectCamera, TutorialArrowScreen.ArrowOrientation aOrientation = TutorialArrowScreen.ArrowOrientation.Up, float aOffset = 0.0f)
    {
        mTutorialArrow.SetTarget(aObject, aObjectCamera, aOrientation, aOffset);
        mTutorialArrow.ShowOnlyScreenTouch(true);
    }
	
	public void HideTutorialMarker()
	{
	   mTutorialArrow.Hide();
	}
	
	/// <summary>
	/// Loads the step at mCurrentTutorialStepIndex, then either skips it or wires its events and
	/// calls Init. Begin follows later, in OnTutorialStepInitialized.
	/// </summary>
	private IEnumerator LoadAndStartCurrentTutorialStep()
	{
		mCurrentTutorialStepData = TutorialStepList[mCurrentTutorialStepIndex];
	    if (!mCurrentTutorialStepData.IsLoaded)
	    {
	        yield return mCurrentTutorialStepData.Load();
	    }
	    
	    mCurrentTutorialStep = (AbstractTutorialStep)mCurrentTutorialStepData.target;
	    if(mCurrentTutorialStep.SkipInNormalProgression && mIsNormalProgression)
	    {
	        // A skipped step goes through the normal completion path, so the index advances, the
	        // next step loads and the game saves as if it had been played.
	        OnTutorialStepComplete();
        }
	    else
	    {
	        mCurrentTutorialStep.OnTutorialStepInitialized += OnTutorialStepInitialized;
	        mCurrentTutorialStep.OnTutorialStepCompleted += OnTutorialStepComplete;
	        mCurrentTutorialStep.Init();
	    }

	    //always true when restart level
	    //and happens when tutorial uses Hierarchy and Start not called twice
	    mIsNormalProgression = true;

		Debug.Log("TUTORIAL::currentTutorialStep : " + mCurrentTutorialStep.GetCurrentSubStep());	
	}
	
	private void OnTutorialStepInitialized()
	{
		// The handler is removed first, so a repeated initialized event cannot call Begin twice.
		mCurrentTutorialStep.OnTutorialStepInitialized -= OnTutorialStepInitialized;
		mCurrentTutorialStep.Begin(false);

		// A battle step waits for its battle scene to load before it hooks fight loss.
		if (mCurrentTutorialStep is BattleTutorialStep)
		    ScreenManager.OnLevelChanged += OnBattleLoaded;
	}

	private void OnBattleLoaded(string aLevelName)
	{
		// A change to EmptyScene is ignored, and the handler stays subscribed for the next level
		// change.
		if(aLevelName != EScene.EmptyScene.ToString())
		{
			ScreenManager.OnLevelChanged -= OnBattleLoaded;
			MonoSingleton<CombatManager>.Instance.OnTutorialBattleFightLost += OnTutorialBattleFightLost;
		}
	}

	private void OnTutorialBattleFightLost()
	{
		// One-shot: losing the fight hides the marker and drops the subscription.
		MonoSingleton<CombatManager>.Instance.OnTutorialBattleFightLost -= OnTutorialBattleFightLost;
		HideTutorialMarker();
	}

	private void OnTutorialStepComplete()
	{
		// The handler is detached first, so the same step cannot complete twice.
		mCurrentTutorialStep.OnTutorialStepCompleted -= OnTutorialStepComplete;

        if (OnTutorialStepCompleted != null)
        {
            // Subscribers receive the finished step's sub-step before the index moves on.
            OnTutorialStepCompleted(mCurrentTutorialStep.GetCurrentSubStep());
        }

        // The fight-loss hook is detached even when no fight was lost.
        if (mCurrentTutorialStep is BattleTutorialStep)
            MonoSingleton<CombatManager>.Instance.OnTutorialBattleFightLost -= OnTutorialBattleFightLost;

        mCurrentTutorialStepIndex++;

        // For example, with 10 steps, completing index 9 makes it 10, which ends the tutorial and
        // raises OnTutorialCompleted. Any lower index loads the next step instead.
        if (mCurrentTutorialStepIndex >= TutorialStepList.Length)
        {
            mIsTutorialActive = false;

            if (OnTutorialCompleted != null)
            {
                OnTutorialCompleted();
            }
        }
        else
        {
		    CoroutineManager.Instance.StartCoroutine(LoadAndStartCurrentTutorialStep());
        }
      
		//save after every tutorial step
		MonoSingleton<SaveManager>.Instance.SaveGameData();
    }
    
    /// <summary>
    /// Clears all power progression. A debug start above 0 unlocks the initial power again right
    /// away.
    /// </summary>
    private void SetInitialPower()
    {
        PowerProgressionManager vPowerProgressionManager = ProgressionManager.PowerProgressionManager;
		vPowerProgressionManager.ClearProgression();
		
		if(StartDebugIndex > 0)
		{
	        PowerSelectorManager.PowerUnlocked = PowerUtil.GetPowerData(TutorialManager.INITIAL_POWER);
	        vPowerProgressionManager.UnlockPower(TutorialManager.INITIAL_POWER, 0);
		}
    }
	
	public void UnlockAllMissionOnMap()
	{
		// Does nothing unless the world map manager exists.
		if(MonoSingleton<WorldMapManager>.IsInstantiated)
		{
            // FindObjectsOfTypeAll also returns inactive objects, so mission cubes that are
            // currently hidden are found too.
            UnityEngine.Object[] lCombatCubeObjectList = Resources.FindObjectsOfTypeAll(typeof(CombatCube));
            int lLength = lCombatCubeObjectList.Length;
            GameObject lCurrentCombatCubeGameObject;
            CombatCube lCombatCube;
            for(int i = 0; i < lLength; i++)
            {
                lCombatCube = (CombatCube)lCombatCubeObjectList[i];
                lCurrentCombatCubeGameObject = lCombatCube.gameObject;
                
                // Only cubes tagged as mission markers are unlocked.
                if(lCurrentCombatCubeGameObject.tag != MISSION_CUBE_GAME_OBJECT_TAG) continue;
                
                if(lCombatCube.FightData != null)
                {
        			// Each mission is marked complete, then its parent is activated and its
        			// collider enabled.
        			MonoSingleton<ProgressionManager>.Instance.CompleteMission(lCombatCube.FightData.Id, lCombatCube.FightData.MissionOrder);
                    
                    if(lCurrentCombatCubeGameObject.transform.parent != null)
                    { 
                        lCurrentCombatCubeGameObject.transform.parent.gameObject.SetActive(true);
                    }
                    
                    lCurrentCombatCubeGameObject.GetComponent<Collider>().enabled = true;
        		}
        		else
        		{
        		    Debug.LogWarning("Invalid fight data set on Combat Cube with " + lCurrentCombatCubeGameObject.name);
        		}
            }
            
            //Update World Zone Visibility
            WorldZone[] lWorldZoneList = Resources.FindObjectsOfTypeAll<WorldZone>();
            int lWorldZoneListLength = lWorldZoneList.Length;
            WorldZone lCurrentWorldZone;
            // Zones are refreshed after every mission is completed, so they see the new
            // progression.
            for(int i = 0; i < lWorldZoneListLength; i++)
            {
                lCurrentWorldZone = lWorldZoneList[i];
                lCurrentWorldZone.UpdateZone();
            }
		}
	}
	
	//only for next game start, it's not a force load
	public void SetTutorialStep(int aTutorialIndex)
	{
		// Cheat-only. The index is taken from the previous StartDebugIndex before that field is
		// overwritten. For example, with StartDebugIndex -1, a call with 7 sets the index to 0 and
		// StartDebugIndex to 7, and the next StartTutorial then jumps to 7.
		if(CheatManagerNex.IsCheatActive)
		{
			mCurrentTutorialStepIndex = (StartDebugIndex != -1 && StartDebugIndex < TutorialStepList.Length) ? StartDebugIndex : 0;
			mCanStartTutorial = true;
			
			StartDebugIndex = aTutorialIndex;
		}
	}
    
    /// <summary>
    /// With no current step, this returns None.
    /// </summary>
    public ETutorialStep GetCurrentSubStep()
    {
        return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentSubStep() : ETutorialStep.None;
    }
    
    public ETutorialStep GetCurrentMainStep()
    {
        return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentMainStep() : ETutorialStep.None;
    }
	
    public AbstractTutorialStep GetCurrentTutorielStepScript()
    {
        return mCurrentTutorialStep;
    }
	
	/// <summary>
	/// Resets only the current main step and leaves the index unchanged.
	/// </summary>
	public void ResetCurrentTutorialStep(bool aIsBackToPowerSelection = false)
	{		
		if(mCurrentTutorialStep != null)
		{
			mCurrentTutorialStep.Reset();
		}
    }
	
	public void RestartBattleTutorialStep(MissionData aMissionData)
	{
		// Acts only during a battle step. With more than 3 unlocked powers it goes back to the
		// wait-for-mission step and opens the power selector battle scene with the mission data.
		// Otherwise it resets the same step and initializes it again.
		if(mCurrentTutorialStep != null && mCurrentTutorialStep is BattleTutorialStep)
		{
            //Handle the case where the power select screen is not available in power selector tutorial step
			if( mCurrentTutorialStep is BattleTutorialStep)
			{
			    MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();				
				if(MonoSingleton<ProgressionManager>.Instance.PowerProgression.UnlockedPowerCount > 3)
				{
					this.StartCoroutine(MonoSingleton<TutorialManager>.Instance.BackToWaitStartMissionTutorialStep());
					ScreenInfo vPowerSelectorCollectionScreenInfo = new ScreenInfo(EScreen.PowerSelectorCollection, new object [] { aMissionData });
					MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.PowerSelectorBattle, true, vPowerSelectorCollectionScreenInfo);;
				}
				else
				{
					mCurrentTutorialStep.Reset();
					mCurrentTutorialStep.OnTutorialStepInitialized += OnTutorialStepInitialized;
					mCurrentTutorialStep.Init();
				}
			}
		}
	}
	
	public IEnumerator BackToWaitStartMissionTutorialStep()
	{
		// The battle step being left is detached from its completion and level-change hooks and
		// reset before stepping back.
		mCurrentTutorialStep.OnTutorialStepCompleted -= OnTutorialStepComplete;
        if (mCurrentTutorialStep is BattleTutorialStep)
		{
		    ScreenManager.OnLevelChanged -= OnBattleLoaded;
            (mCurrentTutorialStep as BattleTutorialStep).Reset();
		}
		
		mIsNormalProgression = false;
		
		// Moves the index back one and waits for the previous step's data to load.
		yield return BackOneStep();
		
		mCurrentTutorialStep = (AbstractTutorialStep)mCurrentTutorialStepData.target;
		mCurrentTutorialStep.OnTutorialStepCompleted += OnTutorialStepComplete;
		mCurrentTutorialStep.Init();
		
		// Stores in mNextSubStepIndex the index one below the WaitStartMissionTutorialStep
		// sub-step, before PlayNextSubStep is called. If several sub-steps match, the last one
		// wins.
		for(int i = 0; i < mCurrentTutorialStep.SubStepList.Length; ++i)
		{
			if(mCurrentTutorialStep.SubStepList[i].target is WaitStartMissionTutorialStep)
			{
				mCurrentTutorialStep.mNextSubStepIndex = i-1;
			}
		}
		
		mIsNormalProgression = false;
		
		mCurrentTutorialStep.PlayNextSubStep();
		
		// Polls once a frame until the current sub-step is set, because the cast below needs it.
		while(mCurrentTutorialStep.CurrentSubStep == null)
		{
		    yield return null;
		}

		(mCurrentTutorialStep.CurrentSubStep as WaitStartMissionTutorialStep).PrepareFromBattleTutorialStepRestart();
	}

	public Coroutine BackOneStep()
	{
		// Requires an index of at least 1; at 0 the array read would go out of range.
		mCurrentTutorialStepIndex--;
		mCurrentTutorialStepData = TutorialStepList[mCurrentTutorialStepIndex];
		return mCurrentTutorialStepData.Load();
	}
    
    public MissionData GetCurrentTutorialMission()
    {
        return mCurrentTutorialStep != null ? mCurrentTutorialStep.GetCurrentMissionData() : null;
    }

    public void CancelBattleTutorialStep()
    {
        if (mCurrentTutorialStep is BattleTutorialStep)
        {
            ScreenManager.OnLevelChanged -= OnBattleLoaded;
            
            (mCurrentTutorialStep as BattleTutorialStep).Reset();
            
            // Goes back two because OnTutorialStepComplete adds one. For example, index 6 becomes
            // 4, then 5, so step 5 is replayed with normal progression off, even if it is marked
            // SkipInNormalProgression.
            mCurrentTutorialStepIndex -= 2;

            mIsNormalProgression = false;

            MonoSingleton<CombatTransitionManager>.Instance.EndCombatWithoutTransition();

            OnTutorialStepComplete();
        }
    }
	
	public bool IsInDevelopmentMode
	{
		get { return StartDebugIndex > 0; }
	}
	
	/// <summary>
	/// Unlike the other getters, this one needs a current step and does not guard against there
	/// being none.
	/// </summary>
	public EScreen CurrentMonitoredScreen { get { return mCurrentTutorialStep.CurrentMonitoredScreen; } }
	public bool IsFortrexMovementTutorial { get { return (mCurrentTutorialStep != null) ? (mCurrentTutorialStep.GetCurrentSubStep() == ETutorialStep.FortrexMovementExplaination) : false; } }
    public bool IsPowerScanTutorial
    {
        get
        {
            ETutorialStep lCurrentSubStep = (mCurrentTutorialStep != null) ? mCurrentTutorialStep.GetCurrentSubStep() : ETutorialStep.None;
            // True only for the four power-scan sub-steps listed.
            return (mCurrentTutorialStep != null) ? (lCurrentSubStep == ETutorialStep.PowerScan1 || lCurrentSubStep == ETutorialStep.VideoPowerScan2 || lCurrentSubStep == ETutorialStep.ScanButtonClick || lCurrentSubStep == ETutorialStep.ScanFromWorldMap) : false;
        }
    }

	public bool IsNormalProgression { get { return mIsNormalProgression; } }
	
	public int CurrentTutorialStepIndex
	{
		set { mCurrentTutorialStepIndex = value; }
		get { return mCurrentTutorialStepIndex; }
	}
    
    public bool IsBattleTutorialStep
    {
        get { return (mCurrentTutorialStep != null) ? (mCurrentTutorialStep is BattleTutorialStep) : false; }
    }
	
    public ETutorialStep CurrentSingleTutorialStep
    {
        get { return mCurrentSingleTutorialStep != null ? mCurrentSingleTutorialStep.GetCurrentSubStep() : ETutorialStep.None; }
    }

    public void StartSingleTutorialStep(ETutorialStep aTutorialStep)
    {
        // Only completed steps and unknown keys are refused, each with a warning.
        if (m_CompletedSingleTutorialStep.Contains(aTutorialStep))
        {
            Debug.LogWarning("TutorialManager::StartSingleTutorialStep You are trying to start a tutorial that is already completed: " + aTutorialStep.ToString());
            return;
        }
		
        if (!m_SingleTutorialStepByTutorialStep.ContainsKey(aTutorialStep))
        {
            Debug.LogWarning("TutorialManager::StartSingleTutorialStep You are trying to start a toturial that does not exist.");
            return;
        }
		
        mCurrentSingleTutorialStepData = m_SingleTutorialStepByTutorialStep[aTutorialStep];
        StartCoroutine(LoadCurrentSingleTutorialStep());
    }

    public bool IsSingleTutorialComplete(ETutorialStep aTutorialStep)
    {
        return m_CompletedSingleTutorialStep.Contains(aTutorialStep);
    }

    public bool IsSingleTutorialActive(ETutorialStep aTutorialStep)
    {
        return mCurrentSingleTutorialStep != null ? mCurrentSingleTutorialStep.TutorialStep == aTutorialStep : false;
    }

    public void CompleteSingleTutorial(ETutorialStep aTutorialStep)
    {
        // With no single step active this does nothing. A different step logs a warning, and a
        // step already completed is left as it is.
        if (mCurrentSingleTutorialStepData != null)
        {
            if (mCurrentSingleTutorialStep.TutorialStep == aTutorialStep)
            {
                if (!mCurrentSingleTutorialStep.IsCompleted && !m_CompletedSingleTutorialStep.Contains(mCurrentSingleTutorialStep.TutorialStep))
                {
                    mCurrentSingleTutorialStep.Complete();
                    
                    m_CompletedSingleTutorialStep.Add(mCurrentSingleTutorialStep.TutorialStep);

                    //don't dispose because we want to keep OnSingleTutorialStepReset subscription
                    //which dispose the tutorial step on reset (called in CloseCurrentLevel)
                    mCurrentSingleTutorialStepData = null;
                    mCurrentSingleTutorialStep = null;
                }
            }

            else
            {
                Debug.LogWarning("Trying to complete a single tutorial step that isn't ongoing: " + aTutorialStep);
            }
        }
    }

    public void SetCompletedSingleTutorialFromSaveGame(ETutorialStep aTutorialStep)
    {
        if (m_CompletedSingleTutorialStep.Contains(aTutorialStep))
        {
            Debug.LogWarning("TutorialManager::SetCompletedSingleTutorialFromSaveGame You are trying to set a single tutorial step has completed but it is already set has completed!");
            return;
        }
		
        m_CompletedSingleTutorialStep.Add(aTutorialStep);
    }

    IEnumerator LoadCurrentSingleTutorialStep()
    {
        if (!mCurrentSingleTutorialStepData.IsLoaded)
        {
            yield return mCurrentSingleTutorialStepData.Load();
        }

        mCurrentSingleTutorialStep = (AbstractTutorialStep)mCurrentSingleTutorialStepData.target;

        // Waits one more frame after the asset is ready before wiring events and calling Init.
        yield return null;

        mCurrentSingleTutorialStep.OnTutorialStepInitialized += OnSingleTutorialStepInitialized;
        mCurrentSingleTutorialStep.OnTutorialStepCompleted += OnTutorialSingleStepComplete;
        // Three handlers are attached here. OnTutorialSingleStepComplete removes two of them and
        // OnSingleTutorialStepReset removes all three.
        mCurrentSingleTutorialStep.OnTutorialStepReset += OnSingleTutorialStepReset;
        mCurrentSingleTutorialStep.Init();

        Debug.Log("TUTORIAL::currentSingleTutorialStep : " + mCurrentSingleTutorialStep.GetCurrentSubStep());
    }

    private void OnSingleTutorialStepInitialized()
    {
        mCurrentSingleTutorialStep.OnTutorialStepInitialized -= OnSingleTutorialStepInitialized;
        mCurrentSingleTutorialStep.Begin(false);
    }

    private void OnTutorialSingleStepComplete()
    {
        // The step references are kept, so HasSingleTutorialActive stays true until
        // CompleteSingleTutorial or a reset clears them.
        mCurrentSingleTutorialStep.OnTutorialStepCompleted -= OnTutorialSingleStepComplete;
        mCurrentSingleTutorialStep.OnTutorialStepReset -= OnSingleTutorialStepReset;
        
        // Added only if absent, because a save load or CompleteSingleTutorial may already have
        // added it.
        if (!m_CompletedSingleTutorialStep.Contains(mCurrentSingleTutorialStep.TutorialStep))
        {
            m_CompletedSingleTutorialStep.Add(mCurrentSingleTutorialStep.TutorialStep);
        }
        
        if (OnSingleTutorialStepCompleted != null)
        {
            OnSingleTutorialStepCompleted(mCurrentSingleTutorialStep.GetCurrentSubStep());
        }
		
		//save after every tutorial step
		MonoSingleton<SaveManager>.Instance.SaveGameData();
    }

    /// <summary>
    /// Detaches every handler, disposes both the step and its data, and clears the references so
    /// HasSingleTutorialActive turns false.
    /// </summary>
    private void OnSingleTutorialStepReset()
    {
        mCurrentSingleTutorialStep.OnTutorialStepInitialized -= OnSingleTutorialStepInitialized;
        mCurrentSingleTutorialStep.OnTutorialStepCompleted -= OnTutorialSingleStepComplete;
        mCurrentSingleTutorialStep.OnTutorialStepReset -= OnSingleTutorialStepReset;

        mCurrentSingleTutorialStep.Dispose();
        mCurrentSingleTutorialStepData.Dispose();
        
        mCurrentSingleTutorialStep = null;
        mCurrentSingleTutorialStepData = null;
    }

	public ETutorialStep GetSelectPowerButtonClickTutorialStepByUnlockedPowerIndex(int aUnlockedPowerIndex)
	{
		// Click steps for successive powers sit two enum values apart. Index 0 gives
		// PowerSelectorClickFirstPower, and index 2 gives the value four after it.
		ETutorialStep lTutorialStep = (ETutorialStep)(ETutorialStep.PowerSelectorClickFirstPower + (aUnlockedPowerIndex*2));
		return lTutorialStep;
	}
	
	public void SetSelectPowerButtonClickDisabledTutorialStepByUnlockedPowerIndex(int aUnlockedPowerIndex, ref List<ETutorialStep> aDisabledStepList)
	{
		// The main screen and both slot clicks are always disabled. Index 0 also disables the
		// second power, 1 disables the first power and 2 disables both; any other index adds
		// nothing more.
		aDisabledStepList.Add(ETutorialStep.PowerSelectorMain);
		aDisabledStepList.Add(ETutorialStep.PowerSelectorClickSecondSlot);
		aDisabledStepList.Add(ETutorialStep.PowerSelectorClickThirdSlot);
		if(aUnlockedPowerIndex == 0 || aUnlockedPowerIndex == 2)
		{
			aDisabledStepList.Add(ETutorialStep.PowerSelectorClickSecondPower);
		}
		if(aUnlockedPowerIndex == 1 || aUnlockedPowerIndex == 2)
		{
			aDisabledStepList.Add(ETutorialStep.PowerSelectorClickFirstPower);
		}
	}
	
    public bool IsTutorialPowerScan()
    {
        return GetCurrentSubStep() == ETutorialStep.ScanButtonClick;
    }
    
    public bool IsKnightUpgradeEquipmentTutorialActive()
    {
        // True only for the listed sub-steps under the two equipment main steps.
        // EquipmentImprovementGiveMemoryBit counts under either main step.
        bool lIsKnightUpgrade = false;
        if (this.GetCurrentMainStep() == ETutorialStep.EquipmentImprovement)
        {
            ETutorialStep sub = this.GetCurrentSubStep();
            lIsKnightUpgrade = sub == ETutorialStep.EquipmentHelmetImprovement
                || sub == ETutorialStep.EquipmentUpgradeBackButton
                || sub == ETutorialStep.EquipmentImprovementGiveMemoryBit;
        }
        else if (this.GetCurrentMainStep() == ETutorialStep.EquipmentUpgrade)
        {
            ETutorialStep sub = this.GetCurrentSubStep();
            lIsKnightUpgrade = sub == ETutorialStep.EquipmentWeaponUpgrade
                || sub == ETutorialStep.MacyUpgradeBackButton
                || sub == ETutorialStep.EquipmentImprovementGiveMemoryBit
                || sub == ETutorialStep.EquipmentSwitchKnightToMacy;
        }
        
        return lIsKnightUpgrade;
    }
}
