/*
 * Persists game progress as a binary blob. SaveGameData serializes the live manager state through
 * SaveGameSerializer and writes it to local storage, and also to cloud storage when the player is
 * logged in. LoadGameData reads the local blob, clears the progression, inventory and tutorial
 * managers, deserializes the blob and pushes each section back into the game managers through
 * ApplySaveDataToManager; when no local data exists it writes a fresh save instead. The m_IsSaving
 * and m_IsLoading flags keep a save and a load from overlapping, and a failed load shows an error
 * popup whose close handler wipes the saves, starts a new one and then runs the caller's handler.
 * MergeSaveGameData combines a local and a cloud SaveGameData field by field, taking maxima,
 * unions or the newer side's values.
 */
#define ENABLE_CRITTERCISM

using System;
using System.IO;

using UnityEngine;
using FrimaEngine;

using OptimizedSerialization;

using I2.Loc;

/// <summary>
/// Singleton owner of the save and load flow; every other system it touches is reached through
/// MonoSingleton&lt;T&gt;.Instance at call time rather than being held in a field.
/// </summary>
internal class SaveManager : MonoSingleton<SaveManager> {

    // Serializer used to serialize/deserialize the SaveGameData objects.
	private SaveGameSerializer m_SaveGameSerializer = new SaveGameSerializer();

	// Saving and loading data from Local storage and Cloud storage.
    private LocalStorage m_LocalStorage = null;
    /// <summary>
    /// Cloud storage is written and cleared only while LegoIdManager reports a logged-in user, and
    /// LegoIDUserName is read from the local storage object rather than from this one.
    /// </summary>
    private CloudStorage m_CloudStorage = null;

    // Action to trigger when the "Restart complete save game" popup is closed.
    private Action m_LoadSaveGameHandler = null;

    // For testing purpose
    private bool m_TestLocalCloudStorage = false;

    // Handle to check if the game is saving/loading asynchroneously.
    private bool m_IsSaving = false;
    /// <summary>
    /// While either flag is set, SaveGameData and LoadGameData both refuse to start, and a refused
    /// call does not run its completion handler.
    /// </summary>
    private bool m_IsLoading = false;

    /// <summary>
    /// Creates both storage back ends. Every save, load and delete path dereferences them, so none
    /// of those paths can run before this has been called.
    /// </summary>
    protected override void Init()
    {
        m_LocalStorage = new LocalStorage();
        m_CloudStorage = new CloudStorage();
    }

	// Public method to start the saving process.
	public void SaveGameData( System.Action aCompleteHandler = null )
	{
        // During the knight equipment upgrade tutorial nothing is written. The handler runs at
        // once and the method returns before any Crittercism transaction is opened, so the caller
        // sees the same callback as after a real save.
        if(MonoSingleton<TutorialManager>.Instance.IsTutorialActive == true && MonoSingleton<TutorialManager>.Instance.IsKnightUpgradeEquipmentTutorialActive())
        {
            if(aCompleteHandler != null)
                aCompleteHandler();
            return;
        }
        // The transaction is opened before the busy check and closed at the end of the method
        // either way, so a save refused for being busy still gets a Begin/End pair.
        MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_SaveGameTransaction);
        // When a save or load is already running, nothing is written and, unlike the tutorial
        // branch, aCompleteHandler is never invoked.
        if ( !m_IsSaving && !m_IsLoading )
        {
            m_IsSaving = true;

            // Serializes the current state of the managers, not a SaveGameData object passed in;
            // see CreateSaveData.
            byte[] saveGameByteArray = CreateSaveData();    // This call the save manager serialize

            // The same byte array goes to both stores, so the local and cloud copies written by
            // one call are identical.
            m_LocalStorage.Write(saveGameByteArray);
            if (MonoSingleton<LegoIdManager>.Instance.IsLoggedIn == true)
            {
                MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_SaveGameTransaction + " LegoID isLogged");
                m_CloudStorage.Write(saveGameByteArray);
            }

            // The flag is cleared before the handler runs, so the handler itself may start another
            // save or a load.
            m_IsSaving = false;

            if ( aCompleteHandler != null ) aCompleteHandler();
        }
        MonoSingleton<CrittercismManager>.Instance.EndTransaction(MonoSingleton<CrittercismManager>.Instance.m_SaveGameTransaction);
    }

    // Public method to start the loading process.
    public void LoadGameData( Action aCompleteHandler = null )
    {
        SaveGameData loadedSaveGameData;
        bool hasFailTransaction = false;
        // This transaction is ended below only when the load ran and did not throw; a thrown load
        // marks it failed instead.
        MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_LoadGameTransaction);

        Debug.Log("SaveManager::LoadGameData");

        if ( !m_IsLoading && !m_IsSaving )
        {
            // Set before Read so that a save started from inside the load, other than the one
            // InitNewSaveGame makes after clearing the flag, is refused.
            m_IsLoading = true;
            // Wrapping the process of loading game data in a try-catch, to prevent infinite loading when deserializing fails.
            // if we cannot load the save data, we have no way to recover from this and will restart a new game from level 1.2
            try
            {
                // Exceptions thrown inside this callback reach the catch below only if Read
                // invokes the callback before it returns.
                m_LocalStorage.Read(delegate(EAsyncResult aLocalResult, byte[] aLocalData)
                {
                    // Managers are cleared only when there is data to load into them, so with no
                    // save the current state stays intact for InitNewSaveGame to write out.
                    if (aLocalData != null)
                    { ResetManagerBeforeLoad(); }

                    if (aLocalData != null)
                    {
                        Debug.Log("Loading local savegame");
                        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_LoadGameTransaction + " Loading local savegame");
                        // A corrupt or unreadable blob makes the serializer throw here, after the
                        // managers were already reset; the catch then offers to restart with a new
                        // save.
                        loadedSaveGameData = LoadSavedData(aLocalData);
                    }
                    else
                    {
                        // A blank SaveGameData with m_Initialized false tells
                        // LoadGameDataCompleted to skip applying data while still running the
                        // caller's handler.
                        loadedSaveGameData = new SaveGameData();
                        loadedSaveGameData.m_Initialized = false;
                        // Cleared before InitNewSaveGame because SaveGameData does nothing while
                        // m_IsLoading is set; without this line the fresh save would be silently
                        // skipped.
                        m_IsLoading = false;
                        InitNewSaveGame();
                    }
                    
                    // Reached on both branches, so the caller's handler runs whether a save was
                    // loaded or a new one was created.
                    LoadGameDataCompleted(loadedSaveGameData, aCompleteHandler);
                });
            }
            catch (Exception Ex)
            {
                Debug.LogError(" Enable to load save game: \n" + Ex.StackTrace);
                // Kept so OnLoadSaveGamePopupClosed can run the handler after the saves are wiped;
                // it is not called on this path directly.
                m_LoadSaveGameHandler = aCompleteHandler;
                MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(
                    LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Title", false),
                    LocalizationManager.GetTermTranslation("LoadGameErrorPopup/Desc", false),
                    OnLoadSaveGamePopupClosed);

                // The failure is recorded here and hasFailTransaction stops the same transaction
                // from also being ended below.
                MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_LoadGameTransaction);
                hasFailTransaction = true;
            }

            // Cleared once Read returns, whether it threw or not, so an error does not leave later
            // saves and loads blocked.
            m_IsLoading = false;
            if(!hasFailTransaction)
            {
                MonoSingleton<CrittercismManager>.Instance.EndTransaction(MonoSingleton<CrittercismManager>.Instance.m_LoadGameTransaction);
            }
        }
    }

    /// <summary>
    /// Empties the progression, inventory and tutorial managers before ApplySaveDataToManager feeds
    /// them, since that method mostly adds (AddEarnedXp, AddPlayerToParty, AddBlueprintToInventory)
    /// rather than overwriting; without it, loading over a running game would stack saved values
    /// onto existing ones.
    /// </summary>
    private void ResetManagerBeforeLoad()
    {
        MonoSingleton<ProgressionManager>.Instance.ClearCurrentProgression();
        MonoSingleton<InventoryManager>.Instance.Clear();
        MonoSingleton<TutorialManager>.Instance.ResetTutorial();
    }

    // Called when the LoadGameData process is finished !
    private void LoadGameDataCompleted( SaveGameData aSaveGameData, System.Action aCompleteHandler = null )
    {
        // Only an initialized SaveGameData is applied; the blank one built for a missing save goes
        // straight to the handler.
        if(aSaveGameData.m_Initialized)
        {
            ApplySaveDataToManager( aSaveGameData );
            // Some of the loaded datas need to be brought to the scene/gameplay/UI
            MonoSingleton<ProgressionManager>.Instance.SetupAfterLoadedSaveGame();
            // The session timer restarts only when a save was actually applied, not when a new
            // game was created.
            MonoSingleton<TimeManager>.Instance.ResetCurrentGameSessionDuration();
        }
        if ( aCompleteHandler != null ) aCompleteHandler();
    }
    #region merge data
    //--------------------------------------------------------------------------
    // MERGE GAME DATA
    //--------------------------------------------------------------------------
    private SaveGameData MergeSaveGameData( SaveGameData aLocalData, SaveGameData aCloudData )
    {
        // Starts from a new SaveGameData and fills each section from local, cloud or both; any
        // field not assigned below, such as m_SaveTimeStamp, keeps what the constructor gives it.
        SaveGameData mergedSaveGame = new SaveGameData();

        // Strict comparison, so on equal timestamps the cloud side counts as newest. Each "newest
        // wins" group below follows this one flag.
        bool localIsNewest = aLocalData.m_SaveTimeStamp > aCloudData.m_SaveTimeStamp;
        Debug.Log("SaveManager::MergeSaveGameData. localIsNewest: " + localIsNewest);
            
        // Values that only grow take the larger side; local XP 1200 and cloud XP 900 merge to
        // 1200.
        mergedSaveGame.m_ProgressionData.m_EarnedXP = Mathf.Max( aLocalData.m_ProgressionData.m_EarnedXP, aCloudData.m_ProgressionData.m_EarnedXP );

        // An unlock on either side is kept.
        mergedSaveGame.m_ProgressionData.m_IsChargeAttackUnlocked = aLocalData.m_ProgressionData.m_IsChargeAttackUnlocked || aCloudData.m_ProgressionData.m_IsChargeAttackUnlocked;

        // The party is not combined: the newest side's list is copied element by element into a
        // new list.
        if ( localIsNewest )
        {
            mergedSaveGame.m_ProgressionData.m_PlayerParty = new System.Collections.Generic.List<EKnightType>();
            for ( int i = 0; i < aLocalData.m_ProgressionData.m_PlayerParty.Count; i++)
            {
                mergedSaveGame.m_ProgressionData.m_PlayerParty.Add(aLocalData.m_ProgressionData.m_PlayerParty[i]);
            }
        }
        else
        {
            mergedSaveGame.m_ProgressionData.m_PlayerParty = new System.Collections.Generic.List<EKnightType>();
            for (int i = 0; i < aCloudData.m_ProgressionData.m_PlayerParty.Count; i++)
            {
                mergedSaveGame.m_ProgressionData.m_PlayerParty.Add(aCloudData.m_ProgressionData.m_PlayerParty[i]);
            }
        }

        // The highest mission order takes the larger side, while the list of completed ids is
        // handled separately below.
        mergedSaveGame.m_ProgressionData.m_HighestCompletedMissionOrder = Mathf.Max( aLocalData.m_ProgressionData.m_HighestCompletedMissionOrder, aCloudData.m_ProgressionData.m_HighestCompletedMissionOrder );
        // The completed-mission list is not unioned: the longer list wins whole, and on equal
        // counts the cloud list is used. Local [1,2,3] against cloud [1,4] keeps [1,2,3].
        if ( aLocalData.m_ProgressionData.m_CompletedMissionIdList.Count > aCloudData.m_ProgressionData.m_CompletedMissionIdList.Count )
        {
            mergedSaveGame.m_ProgressionData.m_CompletedMissionIdList = new System.Collections.Generic.List<int>();
            for (int i = 0; i < aLocalData.m_ProgressionData.m_CompletedMissionIdList.Count; i++)
            {
                mergedSaveGame.m_ProgressionData.m_CompletedMissionIdList.Add(aLocalData.m_ProgressionData.m_CompletedMissionIdList[i]);
            }
        }
        else
        {
            mergedSaveGame.m_ProgressionData.m_CompletedMissionIdList = new System.Collections.Generic.List<int>();
            for (int i = 0; i < aCloudData.m_ProgressionData.m_CompletedMissionIdList.Count; i++)
            {
                mergedSaveGame.m_ProgressionData.m_CompletedMissionIdList.Add(aCloudData.m_ProgressionData.m_CompletedMissionIdList[i]);
            }
        }

        // Random missions are unioned: all local ids first, then each cloud id not already
        // present. Local [5,7] and cloud [7,9] give [5,7,9].
        mergedSaveGame.m_ProgressionData.m_CompletedRandomMissionIdList = new System.Collections.Generic.List<int>();
        for (int i = 0; i < aLocalData.m_ProgressionData.m_CompletedRandomMissionIdList.Count; i++)
        {
            mergedSaveGame.m_ProgressionData.m_CompletedRandomMissionIdList.Add( aLocalData.m_ProgressionData.m_CompletedRandomMissionIdList[i] );
        }
        for (int i = 0; i < aCloudData.m_ProgressionData.m_CompletedRandomMissionIdList.Count; i++)
        {
            if ( !mergedSaveGame.m_ProgressionData.m_CompletedRandomMissionIdList.Contains( aCloudData.m_ProgressionData.m_CompletedRandomMissionIdList[i] ) )
            {
                mergedSaveGame.m_ProgressionData.m_CompletedRandomMissionIdList.Add(aCloudData.m_ProgressionData.m_CompletedRandomMissionIdList[i]);
            }
        }

        // The four daily bonus fields come from the same side as a group, so step, chosen chest,
        // timer and tutorial flag stay consistent with each other.
        if ( localIsNewest )
        {
            mergedSaveGame.m_ProgressionData.m_DailyBonusStep = aLocalData.m_ProgressionData.m_DailyBonusStep;
            mergedSaveGame.m_ProgressionData.m_DailyBonusChoosedChest = aLocalData.m_ProgressionData.m_DailyBonusChoosedChest;
            mergedSaveGame.m_ProgressionData.m_DailyBonusTimer = aLocalData.m_ProgressionData.m_DailyBonusTimer;
            mergedSaveGame.m_ProgressionData.m_DailyBonusTutorialDone = aLocalData.m_ProgressionData.m_DailyBonusTutorialDone;
            
        }
        else
        {
            mergedSaveGame.m_ProgressionData.m_DailyBonusStep = aCloudData.m_ProgressionData.m_DailyBonusStep;
            mergedSaveGame.m_ProgressionData.m_DailyBonusChoosedChest = aCloudData.m_ProgressionData.m_DailyBonusChoosedChest;
            mergedSaveGame.m_ProgressionData.m_DailyBonusTimer = aCloudData.m_ProgressionData.m_DailyBonusTimer;
            mergedSaveGame.m_ProgressionData.m_DailyBonusTutorialDone = aCloudData.m_ProgressionData.m_DailyBonusTutorialDone;
        }

        // Unlocked characters are unioned the same way as random missions, using a linear search
        // for the duplicate check.
        mergedSaveGame.m_ProgressionData.m_UnlockCharacter = new System.Collections.Generic.List<EKnightType>();
        for (int i = 0; i < aLocalData.m_ProgressionData.m_UnlockCharacter.Count; i++)
        {
            mergedSaveGame.m_ProgressionData.m_UnlockCharacter.Add( aLocalData.m_ProgressionData.m_UnlockCharacter[i] );
        }
        for (int i = 0; i < aCloudData.m_ProgressionData.m_UnlockCharacter.Count; i++)
        {
            bool isThere = false;
            for (int j = 0; j < mergedSaveGame.m_ProgressionData.m_UnlockCharacter.Count; j++)
            {
                if(aCloudData.m_ProgressionData.m_UnlockCharacter[i] == mergedSaveGame.m_ProgressionData.m_UnlockCharacter[j])
                {
                    isThere = true;
                    break;
                }
            }
            if(!isThere)
            {
                mergedSaveGame.m_ProgressionData.m_UnlockCharacter.Add(aCloudData.m_ProgressionData.m_UnlockCharacter[i]);
            }
        }

        // PowerProgressionData (can't use "DeepCopy", must do it manuall because we need to create another object)
        mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList = new System.Collections.Generic.List<PowerProgressionData>();
        // Local power entries are copied into fresh PowerProgressionData objects before the cloud
        // entries are compared against them.
        for (int i = 0; i < aLocalData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList.Count; i++)
        {
            PowerProgressionData powerProgression = new PowerProgressionData();
            powerProgression.m_Power = aLocalData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[i].m_Power;
            powerProgression.m_StartCount = aLocalData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[i].m_StartCount;

            mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList.Add( powerProgression );
        }
        // Cloud entries are matched to merged entries by m_Power. A match keeps whichever has the
        // higher m_StartCount, with local winning ties, and an unmatched power is appended. Local
        // A at 2 and cloud A at 3 merge to A at 3.
        for (int i = 0; i < aCloudData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList.Count; i++)
        {
            PowerProgressionData powerProgression = new PowerProgressionData();
            powerProgression.m_Power = aCloudData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[i].m_Power;
            powerProgression.m_StartCount = aCloudData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[i].m_StartCount;

            bool isInMergedList = false;
            for( int j = 0; j < mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList.Count; j++ )
            {
                if( mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[j].m_Power == powerProgression.m_Power )
                {
                    isInMergedList = true;
                    if ( mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[j].m_StartCount < powerProgression.m_StartCount )
                    {
                        mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[ j ] = powerProgression;
                    }
                    break;
                }
            }
            if ( !isInMergedList )
            {
                mergedSaveGame.m_ProgressionData.m_PowerProgression.m_PowerProgressionList.Add( powerProgression );
            }
        }

        // Scan energy takes the larger of the two stored values.
        mergedSaveGame.m_ProgressionData.m_PowerProgression.m_ScanEnergy = Mathf.Max( aLocalData.m_ProgressionData.m_PowerProgression.m_ScanEnergy, aCloudData.m_ProgressionData.m_PowerProgression.m_ScanEnergy );

        // Keeps the smaller of the two stored m_LastEnergyCheck values; on equal values the cloud
        // one is taken, which is the same number.
        if ( aLocalData.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck < aCloudData.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck )
        {
            mergedSaveGame.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck = aLocalData.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck;
        }
        else
        {
            mergedSaveGame.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck = aCloudData.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck;
        }

        //EquipmentProgressionData (specialized version of deepcopy)
        mergedSaveGame.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData = new System.Collections.Generic.List<EquipmentProgressionKnightData>();
        // Local knight equipment is deep-copied first, one new EquipmentData per slot.
        System.Collections.Generic.List<EquipmentProgressionKnightData> knightList = aLocalData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData;
        for (int i = 0; i < knightList.Count; i++)
        {
            EquipmentProgressionKnightData newKnight = new EquipmentProgressionKnightData();
            newKnight.m_KnightType = knightList[i].m_KnightType;

            newKnight.m_EquipmentData = new System.Collections.Generic.List<EquipmentData>();
            for (int j = 0; j < knightList[i].m_EquipmentData.Count; j++)
            {
                EquipmentData equipData = new EquipmentData();
                equipData.m_Level = knightList[i].m_EquipmentData[j].m_Level;
                equipData.m_BlueprintCostPaidForNextTier = knightList[i].m_EquipmentData[j].m_BlueprintCostPaidForNextTier;
                equipData.m_IsUpgradeReadyToCollect = knightList[i].m_EquipmentData[j].m_IsUpgradeReadyToCollect;
                equipData.m_UpgradeTimer = knightList[i].m_EquipmentData[j].m_UpgradeTimer;
                newKnight.m_EquipmentData.Add(equipData);
            }

            mergedSaveGame.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData.Add(newKnight);
        }

        // Cloud knights are then matched against the merged list by m_KnightType; hasKnight holds
        // the matching index or -1.
        knightList = aCloudData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData;
        System.Collections.Generic.List<EquipmentProgressionKnightData> mergedKnightList = mergedSaveGame.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData;
        for (int i = 0; i < knightList.Count; i++)
        {
            EquipmentProgressionKnightData newKnight = new EquipmentProgressionKnightData();
            newKnight.m_KnightType = knightList[i].m_KnightType;

            int hasKnight = -1;
            for ( int j = 0; j < mergedKnightList.Count; j++ )
            {
                if( mergedKnightList[j].m_KnightType == newKnight.m_KnightType)
                {
                    hasKnight = j;
                    break;
                }
            }

            // A knight present only in the cloud data is appended as a copy.
            if ( hasKnight == -1 )
            {
                newKnight.m_EquipmentData = new System.Collections.Generic.List<EquipmentData>();
                for (int j = 0; j < knightList[i].m_EquipmentData.Count; j++)
                {
                    EquipmentData equipData = new EquipmentData();
                    equipData.m_Level = knightList[i].m_EquipmentData[j].m_Level;
                    equipData.m_BlueprintCostPaidForNextTier = knightList[i].m_EquipmentData[j].m_BlueprintCostPaidForNextTier;
                    equipData.m_IsUpgradeReadyToCollect = knightList[i].m_EquipmentData[j].m_IsUpgradeReadyToCollect;
                    equipData.m_UpgradeTimer = knightList[i].m_EquipmentData[j].m_UpgradeTimer;
                    newKnight.m_EquipmentData.Add(equipData);
                }

                mergedSaveGame.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData.Add(newKnight);
            }
            else
            {
                // For a knight on both sides, cloud slot j is paired with merged slot j, so the
                // merged entry must hold at least as many slots as the cloud one. Each slot takes
                // the higher level, ORs both flags and keeps the timer with less RemainingTime;
                // levels 3 and 5 give 5.
                newKnight.m_EquipmentData = new System.Collections.Generic.List<EquipmentData>();
                for (int j = 0; j < knightList[i].m_EquipmentData.Count; j++)
                {
                    EquipmentData equipData = new EquipmentData();
                    equipData.m_Level = Mathf.Max( knightList[i].m_EquipmentData[j].m_Level, mergedKnightList[ hasKnight ].m_EquipmentData[j].m_Level );
                    equipData.m_BlueprintCostPaidForNextTier = knightList[i].m_EquipmentData[j].m_BlueprintCostPaidForNextTier || mergedKnightList[hasKnight].m_EquipmentData[j].m_BlueprintCostPaidForNextTier;
                    equipData.m_IsUpgradeReadyToCollect = knightList[i].m_EquipmentData[j].m_IsUpgradeReadyToCollect || mergedKnightList[hasKnight].m_EquipmentData[j].m_IsUpgradeReadyToCollect;
                    // The cloud timer wins only when strictly shorter; on a tie the merged (local)
                    // timer is kept.
                    if(knightList[i].m_EquipmentData[j].m_UpgradeTimer.RemainingTime < mergedKnightList[hasKnight].m_EquipmentData[j].m_UpgradeTimer.RemainingTime)
                    {
                        equipData.m_UpgradeTimer = knightList[i].m_EquipmentData[j].m_UpgradeTimer;
                    }
                    else
                    {
                        equipData.m_UpgradeTimer = mergedKnightList[hasKnight].m_EquipmentData[j].m_UpgradeTimer;
                    }
                    
                    newKnight.m_EquipmentData.Add(equipData);
                }
                // Replaces the local copy in the merged list with the combined knight rather than
                // appending a second entry.
                mergedKnightList[hasKnight] = newKnight;
            }
            
        }

        // Garage Progression (deepcopy)
        System.Collections.Generic.List<VehicleProgressionSaveData> localVProgList = aLocalData.m_ProgressionData.m_GarageProgression.m_VehicleProgression;
        System.Collections.Generic.List<VehicleProgressionSaveData> cloudVProgList = aCloudData.m_ProgressionData.m_GarageProgression.m_VehicleProgression;
        // Vehicles follow the equipment pattern, built in a separate list: local entries are
        // copied, then cloud entries are matched by m_Knight, and the list is stored into
        // mergedSaveGame only at the end.
        System.Collections.Generic.List<VehicleProgressionSaveData> mergedVProgList = new System.Collections.Generic.List<VehicleProgressionSaveData>();
        for (int i = 0; i < localVProgList.Count; i++)
        {
            VehicleProgressionSaveData newVehicleProg = new VehicleProgressionSaveData();
            newVehicleProg.m_Knight = localVProgList[i].m_Knight;
            // The new array's elements are written field by field in place, which needs
            // VehiclePartProgressionSaveData to be a value type; the same holds for the other part
            // arrays below.
            newVehicleProg.m_VehiclePartProgression = new VehiclePartProgressionSaveData[localVProgList[i].m_VehiclePartProgression.Length];
            VehiclePartProgressionSaveData[] vCurrentVehPartProgList = newVehicleProg.m_VehiclePartProgression;
            for (int j = 0; j < localVProgList[i].m_VehiclePartProgression.Length; j++)
            {
                vCurrentVehPartProgList[j].m_Level = localVProgList[i].m_VehiclePartProgression[j].m_Level;
                vCurrentVehPartProgList[j].m_IsBuilded = localVProgList[i].m_VehiclePartProgression[j].m_IsBuilded;
                vCurrentVehPartProgList[j].m_IsPlacedOnVehicle = localVProgList[i].m_VehiclePartProgression[j].m_IsPlacedOnVehicle;
                vCurrentVehPartProgList[j].m_UpgradeTimer = localVProgList[i].m_VehiclePartProgression[j].m_UpgradeTimer;
            }
            mergedVProgList.Add(newVehicleProg);
        }

        for (int i = 0; i < cloudVProgList.Count; i++)
        {
            int hasKnight = -1;
            for (int j = 0; j < mergedVProgList.Count; j++)
            {
                if (mergedVProgList[j].m_Knight == cloudVProgList[i].m_Knight)
                {
                    hasKnight = j;
                    break;
                }
            }

            if (hasKnight == -1)
            {
                VehicleProgressionSaveData newVehicleProg = new VehicleProgressionSaveData();
                newVehicleProg.m_Knight = cloudVProgList[i].m_Knight;
                newVehicleProg.m_VehiclePartProgression = new VehiclePartProgressionSaveData[cloudVProgList[i].m_VehiclePartProgression.Length];
                VehiclePartProgressionSaveData[] vCurrentVehPartProgList = newVehicleProg.m_VehiclePartProgression;
                for (int j = 0; j < cloudVProgList[i].m_VehiclePartProgression.Length; j++)
                {
                    vCurrentVehPartProgList[j].m_Level = cloudVProgList[i].m_VehiclePartProgression[j].m_Level;
                    vCurrentVehPartProgList[j].m_IsBuilded = cloudVProgList[i].m_VehiclePartProgression[j].m_IsBuilded;
                    vCurrentVehPartProgList[j].m_IsPlacedOnVehicle = cloudVProgList[i].m_VehiclePartProgression[j].m_IsPlacedOnVehicle;
                    vCurrentVehPartProgList[j].m_UpgradeTimer = cloudVProgList[i].m_VehiclePartProgression[j].m_UpgradeTimer;
                }
                mergedVProgList.Add(newVehicleProg);
            }
            else
            {
                VehicleProgressionSaveData newVehicleProg = new VehicleProgressionSaveData();
                newVehicleProg.m_Knight = cloudVProgList[i].m_Knight;
                newVehicleProg.m_VehiclePartProgression = new VehiclePartProgressionSaveData[cloudVProgList[i].m_VehiclePartProgression.Length];
                VehiclePartProgressionSaveData[] vCurrentVehPartProgList = newVehicleProg.m_VehiclePartProgression;
                // Parts are paired by index with the merged entry, so that entry must have at
                // least as many parts as the cloud one. Each part takes the max level, ORs the
                // built and placed flags and keeps the timer with less RemainingTime, with the
                // cloud timer winning only when strictly shorter.
                for (int j = 0; j < cloudVProgList[i].m_VehiclePartProgression.Length; j++)
                {
                    vCurrentVehPartProgList[j].m_Level = Mathf.Max(cloudVProgList[i].m_VehiclePartProgression[j].m_Level, mergedVProgList[hasKnight].m_VehiclePartProgression[j].m_Level);
                    vCurrentVehPartProgList[j].m_IsBuilded = cloudVProgList[i].m_VehiclePartProgression[j].m_IsBuilded || mergedVProgList[hasKnight].m_VehiclePartProgression[j].m_IsBuilded;
                    vCurrentVehPartProgList[j].m_IsPlacedOnVehicle = cloudVProgList[i].m_VehiclePartProgression[j].m_IsPlacedOnVehicle || mergedVProgList[hasKnight].m_VehiclePartProgression[j].m_IsPlacedOnVehicle;
                    if (cloudVProgList[i].m_VehiclePartProgression[j].m_UpgradeTimer.RemainingTime < mergedVProgList[hasKnight].m_VehiclePartProgression[j].m_UpgradeTimer.RemainingTime)
                    {
                        vCurrentVehPartProgList[j].m_UpgradeTimer = cloudVProgList[i].m_VehiclePartProgression[j].m_UpgradeTimer;
                    }
                    else
                    {
                        vCurrentVehPartProgList[j].m_UpgradeTimer = mergedVProgList[hasKnight].m_VehiclePartProgression[j].m_UpgradeTimer;
                    }
                }
                mergedVProgList[hasKnight] = newVehicleProg;
            }
        }
        // Assigned last so that lookups during the loop only see the list being built.
        mergedSaveGame.m_ProgressionData.m_GarageProgression.m_VehicleProgression = mergedVProgList;

        // Zone Progression
        ZoneProgressionSaveData zoneToUse;

        // The number of Zone may have changed because of an update => Should take the one with the most zone ! 
        ZoneProgressionSaveData zoneProgDataToMerge = new ZoneProgressionSaveData();
        // The whole zone block comes from one side, whichever has more zones and the cloud on a
        // tie. Per-zone flags from the other side are not consulted, so an unlock that exists only
        // there is not carried over.
        if ( aLocalData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression.Length > aCloudData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression.Length )
        {
            zoneToUse = aLocalData.m_ProgressionData.m_ZoneProgression;
        }
        else
        {
            zoneToUse = aCloudData.m_ProgressionData.m_ZoneProgression;
        }
        // Copied into a new array with the same length as the chosen side's; elements are written
        // in place, so SingleZoneProgressionSaveData has to be a value type.
        zoneProgDataToMerge.m_AllZoneProgression = new SingleZoneProgressionSaveData[zoneToUse.m_AllZoneProgression.Length];
        for (int i = 0; i < zoneToUse.m_AllZoneProgression.Length; i++)
        {
            zoneProgDataToMerge.m_AllZoneProgression[i].m_IsTouchPointReady = zoneToUse.m_AllZoneProgression[i].m_IsTouchPointReady;
            zoneProgDataToMerge.m_AllZoneProgression[i].m_IsZoneUnlocked = zoneToUse.m_AllZoneProgression[i].m_IsZoneUnlocked;
        }
        zoneProgDataToMerge.m_TouchPointVideoTimer = zoneToUse.m_TouchPointVideoTimer;
        zoneProgDataToMerge.m_FirstTimesSerialized = zoneToUse.m_FirstTimesSerialized;

        mergedSaveGame.m_ProgressionData.m_ZoneProgression = zoneProgDataToMerge;

        // Power Quest
        PowerQuestStatus[] localPowerQuests = aLocalData.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList;
        PowerQuestStatus[] cloudPowerQuests = aCloudData.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList;

        // Sized to the longer list. With 3 local and 5 cloud entries, indices 0 to 2 take the
        // larger status of the two and indices 3 and 4 come from the cloud.
        PowerQuestStatus[] mergedStatusList = new PowerQuestStatus[ Mathf.Max( localPowerQuests.Length, cloudPowerQuests.Length ) ];
        for( int i = 0; i < localPowerQuests.Length; i++ )
        {
            if( i < cloudPowerQuests.Length )
            {
                // Statuses are compared as their int values, so the merge depends on later quest
                // states having higher enum values.
                mergedStatusList[i] = (PowerQuestStatus)Mathf.Max( (int)localPowerQuests[i], (int)cloudPowerQuests[i] );
            }
            else
            {
                mergedStatusList[i] = localPowerQuests[i];
            }
        }
        // Runs only when the cloud list is longer; otherwise the start index is already past its
        // end.
        for( int i = localPowerQuests.Length; i < cloudPowerQuests.Length; i++ )
        {
            mergedStatusList[i] = cloudPowerQuests[i];
        }
        mergedSaveGame.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList = mergedStatusList;

        // BossProgressionData
        BossProgressionSaveData mergedBossProgression = new BossProgressionSaveData();
        BossProgressionSaveData localBossProgression = aLocalData.m_ProgressionData.m_BossProgression;
        BossProgressionSaveData cloudBossProgression = aCloudData.m_ProgressionData.m_BossProgression;
        // Beaten bosses are unioned, local first, with a linear duplicate check.
        mergedBossProgression.m_BossBeaten = new System.Collections.Generic.List<EEnemy>();
        for(int i = 0; i < localBossProgression.m_BossBeaten.Count; i++)
        {
            mergedBossProgression.m_BossBeaten.Add(localBossProgression.m_BossBeaten[i]);
        }
        for (int i = 0; i < cloudBossProgression.m_BossBeaten.Count; i++)
        {
            bool isThere = false;
            for (int j = 0; j < mergedBossProgression.m_BossBeaten.Count; j++)
            {
                if (cloudBossProgression.m_BossBeaten[i] == mergedBossProgression.m_BossBeaten[j])
                {
                    isThere = true;
                    break;
                }
            }
            if (!isThere)
            {
                mergedBossProgression.m_BossBeaten.Add(cloudBossProgression.m_BossBeaten[i]);
            }
        }
        // The weekly boss times, current boss and beaten flag come from the newest side together
        // so they describe the same week.
        if (localIsNewest)
        {
            mergedBossProgression.m_LastWeeklyBossTime = localBossProgression.m_LastWeeklyBossTime;
            mergedBossProgression.m_CurrentWeeklyBossTime = localBossProgression.m_CurrentWeeklyBossTime;
            mergedBossProgression.m_CurrentWeeklyBoss = localBossProgression.m_CurrentWeeklyBoss;
            mergedBossProgression.m_IsCurrentWeeklyBossBeaten = localBossProgression.m_IsCurrentWeeklyBossBeaten;
        }
        else
        {
            mergedBossProgression.m_LastWeeklyBossTime = cloudBossProgression.m_LastWeeklyBossTime;
            mergedBossProgression.m_CurrentWeeklyBossTime = cloudBossProgression.m_CurrentWeeklyBossTime;
            mergedBossProgression.m_CurrentWeeklyBoss = cloudBossProgression.m_CurrentWeeklyBoss;
            mergedBossProgression.m_IsCurrentWeeklyBossBeaten = cloudBossProgression.m_IsCurrentWeeklyBossBeaten;
        }

        mergedSaveGame.m_ProgressionData.m_BossProgression = mergedBossProgression;

        if (localIsNewest)
        {
            // The world map position comes from the newest side.
            mergedSaveGame.m_WorldMapFortrexPosition = aLocalData.m_WorldMapFortrexPosition;
        }
        else
        {
            mergedSaveGame.m_WorldMapFortrexPosition = aCloudData.m_WorldMapFortrexPosition;
        }

        // Inventory Data
        InventoryData mergedInventoryData = new InventoryData();
        InventoryData localInventoryData = aLocalData.m_InventoryData;
        InventoryData cloudInventoryData = aCloudData.m_InventoryData;
        // Earned and spent memory bits come from the same side, the one with the larger
        // earned+spent total, which keeps the balance consistent. Local 100 earned and 40 spent
        // (140) beats cloud 120 earned and 0 spent (120); equal totals take the cloud pair.
        if (localInventoryData.m_EarnedMemoryBits + localInventoryData.m_SpentMemoryBits > cloudInventoryData.m_EarnedMemoryBits + cloudInventoryData.m_SpentMemoryBits)
        {
            mergedInventoryData.m_EarnedMemoryBits = localInventoryData.m_EarnedMemoryBits;
            mergedInventoryData.m_SpentMemoryBits = localInventoryData.m_SpentMemoryBits;
        }
        else
        {
            mergedInventoryData.m_EarnedMemoryBits = cloudInventoryData.m_EarnedMemoryBits;
            mergedInventoryData.m_SpentMemoryBits = cloudInventoryData.m_SpentMemoryBits;
        }
        // The equipped powers array comes from the newest side and is copied slot by slot.
        if (localIsNewest)
        {
            mergedInventoryData.m_EquippedPowerList = new EPower[localInventoryData.m_EquippedPowerList.Length];
            for (int i = 0; i < localInventoryData.m_EquippedPowerList.Length; i++)
            {
                mergedInventoryData.m_EquippedPowerList[i] = localInventoryData.m_EquippedPowerList[i];
            }
        }
        else
        {
            mergedInventoryData.m_EquippedPowerList = new EPower[cloudInventoryData.m_EquippedPowerList.Length];
            for (int i = 0; i < cloudInventoryData.m_EquippedPowerList.Length; i++)
            {
                mergedInventoryData.m_EquippedPowerList[i] = cloudInventoryData.m_EquippedPowerList[i];
            }
        }
        // Local blueprint entries are added as they are; each cloud entry is matched by
        // m_Blueprint, and a match is replaced by a new BlueprintData with the larger
        // m_StackCount. Local stack 4 and cloud stack 6 of the same blueprint give 6, and
        // cloud-only blueprints are appended.
        mergedInventoryData.m_BlueprintData = new System.Collections.Generic.List<BlueprintData>();
        for (int i = 0; i < localInventoryData.m_BlueprintData.Count; i++)
        {
            mergedInventoryData.m_BlueprintData.Add(localInventoryData.m_BlueprintData[i]);
        }
        for (int i = 0; i < cloudInventoryData.m_BlueprintData.Count; i++)
        {
            int hasBlueprint = -1;
            for (int j = 0; j < mergedInventoryData.m_BlueprintData.Count; j++)
            {
                if (mergedInventoryData.m_BlueprintData[j].m_Blueprint == cloudInventoryData.m_BlueprintData[i].m_Blueprint)
                {
                    hasBlueprint = j;
                    break;
                }
            }
            if (hasBlueprint == -1)
            {
                mergedInventoryData.m_BlueprintData.Add(cloudInventoryData.m_BlueprintData[i]);
            }
            else
            {
                BlueprintData blueprintData = new BlueprintData();
                blueprintData.m_Blueprint = cloudInventoryData.m_BlueprintData[i].m_Blueprint;
                blueprintData.m_StackCount = Mathf.Max(cloudInventoryData.m_BlueprintData[i].m_StackCount, mergedInventoryData.m_BlueprintData[hasBlueprint].m_StackCount);
                mergedInventoryData.m_BlueprintData[hasBlueprint] = blueprintData;
            }
        }
        mergedSaveGame.m_InventoryData = mergedInventoryData;

        // OptionData
        if (localIsNewest)
        {
            // The four option values are taken together from the newest side.
            mergedSaveGame.m_OptionsData.m_MusicVolume = aLocalData.m_OptionsData.m_MusicVolume;
            mergedSaveGame.m_OptionsData.m_FXVolume = aLocalData.m_OptionsData.m_FXVolume;
            mergedSaveGame.m_OptionsData.m_VOVolume = aLocalData.m_OptionsData.m_VOVolume;
            mergedSaveGame.m_OptionsData.m_LanguageCode = aLocalData.m_OptionsData.m_LanguageCode;
        }
        else
        {
            mergedSaveGame.m_OptionsData.m_MusicVolume = aCloudData.m_OptionsData.m_MusicVolume;
            mergedSaveGame.m_OptionsData.m_FXVolume = aCloudData.m_OptionsData.m_FXVolume;
            mergedSaveGame.m_OptionsData.m_VOVolume = aCloudData.m_OptionsData.m_VOVolume;
            mergedSaveGame.m_OptionsData.m_LanguageCode = aCloudData.m_OptionsData.m_LanguageCode;
        }

        // TutorialData
        mergedSaveGame.m_TutorialData.m_CompletedTutorialStep = new System.Collections.Generic.List<ETutorialStep>();

        // The side with more completed tutorial steps wins whole, including its active flag and
        // current step index; equal counts take the cloud data.
        if(aLocalData.m_TutorialData.m_CompletedTutorialStep.Count > aCloudData.m_TutorialData.m_CompletedTutorialStep.Count)
        {
            for (int i = 0; i < aLocalData.m_TutorialData.m_CompletedTutorialStep.Count; i++)
            {
                mergedSaveGame.m_TutorialData.m_CompletedTutorialStep.Add(aLocalData.m_TutorialData.m_CompletedTutorialStep[i]);
            }
            mergedSaveGame.m_TutorialData.m_IsTutorialActive = aLocalData.m_TutorialData.m_IsTutorialActive;
            mergedSaveGame.m_TutorialData.m_CurrentTutorialStepIndex = aLocalData.m_TutorialData.m_CurrentTutorialStepIndex;
        }
        else
        {
            for (int i = 0; i < aCloudData.m_TutorialData.m_CompletedTutorialStep.Count; i++)
            {
                mergedSaveGame.m_TutorialData.m_CompletedTutorialStep.Add(aCloudData.m_TutorialData.m_CompletedTutorialStep[i]);
            }
            mergedSaveGame.m_TutorialData.m_IsTutorialActive = aCloudData.m_TutorialData.m_IsTutorialActive;
            mergedSaveGame.m_TutorialData.m_CurrentTutorialStepIndex = aCloudData.m_TutorialData.m_CurrentTutorialStepIndex;
        }

        // Analytics
        if (localIsNewest)
        {
            // Analytics session number and total duration come from the newest side as a pair.
            mergedSaveGame.m_AnalyticsData.m_LastGameSessionNumber = aLocalData.m_AnalyticsData.m_LastGameSessionNumber;
            mergedSaveGame.m_AnalyticsData.m_LastGameSessionTotalDuration = aLocalData.m_AnalyticsData.m_LastGameSessionTotalDuration;
        }
        else
        {
            mergedSaveGame.m_AnalyticsData.m_LastGameSessionNumber = aCloudData.m_AnalyticsData.m_LastGameSessionNumber;
            mergedSaveGame.m_AnalyticsData.m_LastGameSessionTotalDuration = aCloudData.m_AnalyticsData.m_LastGameSessionTotalDuration;
        }

        return mergedSaveGame;
    }
    #endregion merge data


    #region apply data
    //--------------------------------------------------------------------------
    // APPLY SAVE DATA TO MANAGER
    //--------------------------------------------------------------------------
    private void ApplySaveDataToManager( SaveGameData aData )
    {
        // Pushes each section into its manager in a fixed order. On the load path it runs after
        // ResetManagerBeforeLoad, which is why most sections can add to the managers instead of
        // replacing their state.
        ProgressionManager progManager = MonoSingleton<ProgressionManager>.Instance;

        progManager.AddEarnedXp( aData.m_ProgressionData.m_EarnedXP, true );

        if( aData.m_ProgressionData.m_IsChargeAttackUnlocked )
        {
            progManager.UnlockChargeAttack();
        }

        // Party members are added one at a time in saved order.
        for (int i = 0; i < aData.m_ProgressionData.m_PlayerParty.Count; i++)
        {
            progManager.AddPlayerToParty( aData.m_ProgressionData.m_PlayerParty[i] );
        }

        progManager.HighestCompletedMissionOrder = aData.m_ProgressionData.m_HighestCompletedMissionOrder;
        for (int i = 0; i < aData.m_ProgressionData.m_CompletedMissionIdList.Count; i++)
        {
            progManager.CompleteMission(aData.m_ProgressionData.m_CompletedMissionIdList[i], -1);
        }

        for ( int i = 0; i < aData.m_ProgressionData.m_CompletedRandomMissionIdList.Count; i++)
        {
            progManager.CompleteRandomMission( aData.m_ProgressionData.m_CompletedRandomMissionIdList[i] );
        }

        // Daily bonus state is written straight into the manager's fields without further checks.
        progManager.m_DailyBonusStep = aData.m_ProgressionData.m_DailyBonusStep;
        progManager.m_DailyBonusChoosedChest = aData.m_ProgressionData.m_DailyBonusChoosedChest;
        progManager.m_DailyBonusTimer = aData.m_ProgressionData.m_DailyBonusTimer;
        progManager.m_DailyBonusTutorialDone = aData.m_ProgressionData.m_DailyBonusTutorialDone;

        for (int i = 0; i < aData.m_ProgressionData.m_UnlockCharacter.Count; i++)
        {
            progManager.UnlockCharacter( aData.m_ProgressionData.m_UnlockCharacter[i] );
        }

        // PowerProgressionData
        PowerProgressionManager powerProgManager = ProgressionManager.PowerProgressionManager;
        // Clearing first means that only powers listed in the save exist afterwards.
        powerProgManager.ClearProgression();
        for (int i = 0; i < aData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList.Count; i++ )
        {
            PowerProgressionData powerData = aData.m_ProgressionData.m_PowerProgression.m_PowerProgressionList[i];
            // Each power is unlocked first and its StarCount is then set from the saved
            // m_StartCount; when no progression is returned after unlocking, the count is skipped.
            powerProgManager.UnlockPower(powerData.m_Power, 0);
            PowerProgression progression = powerProgManager.GetProgression(powerData.m_Power);
            if (progression != null)
            {
                progression.StarCount = powerData.m_StartCount;
            }
        }
        // The saved m_LastEnergyCheck is a long and is turned back into a DateTime with
        // DateTime.FromBinary.
        powerProgManager.RestoreData( aData.m_ProgressionData.m_PowerProgression.m_ScanEnergy, DateTime.FromBinary( aData.m_ProgressionData.m_PowerProgression.m_LastEnergyCheck ) );
        powerProgManager = null;

        // EquipmentProgressionData
        KnightEquipmentProgressionManager knightPowerProgManager = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression;
        KnightEquipmentProgression knightPowerProgression;
        System.Collections.Generic.List<EquipmentProgressionKnightData> equipmentProgList = aData.m_ProgressionData.m_EquipmentProgression.m_EquipmentKnightData;
        for (int iKnight = 0; iKnight < equipmentProgList.Count; iKnight++)
        {
            EKnightType knightType = (EKnightType)equipmentProgList[iKnight].m_KnightType;

            knightPowerProgression = knightPowerProgManager.GetKnightProgression( knightType );
            // Knights whose equipment progression is missing or not initialized are skipped, and
            // their saved slots are ignored.
            if( knightPowerProgression == null || !knightPowerProgression.IsInitialized )
            {
                continue;
            }

            for( int iPower = 0; iPower < equipmentProgList[iKnight].m_EquipmentData.Count; iPower++)
            {
                // The saved slot index is used directly, so ProgressionByEquipmentSlot must have
                // at least as many slots as were saved for that knight.
                knightPowerProgression.ProgressionByEquipmentSlot[iPower].Level = equipmentProgList[iKnight].m_EquipmentData[iPower].m_Level;
                knightPowerProgression.ProgressionByEquipmentSlot[iPower].BlueprintCostPaidForNextTier = equipmentProgList[iKnight].m_EquipmentData[iPower].m_BlueprintCostPaidForNextTier;
                knightPowerProgression.ProgressionByEquipmentSlot[iPower].IsUpgradeReadyToCollect = equipmentProgList[iKnight].m_EquipmentData[iPower].m_IsUpgradeReadyToCollect;
                knightPowerProgression.ProgressionByEquipmentSlot[iPower].UpgradeTimer =  equipmentProgList[iKnight].m_EquipmentData[iPower].m_UpgradeTimer;
            }
        }
        knightPowerProgManager = null;

        // Garage Progression
        GarageProgressionManager garageProgManager = MonoSingleton<ProgressionManager>.Instance.GarageProgression;
        // The vehicle map is cleared before rebuilding. Parts are then appended to whatever
        // progression GetVehiculeProgressionByKnight returns, one new VehiculePartProgression per
        // saved part, in saved order.
        garageProgManager.m_VehicleProgressionByKnight.Clear();
        VehiculeProgression vehProgression;
        System.Collections.Generic.List<VehicleProgressionSaveData> garageVehProgList = aData.m_ProgressionData.m_GarageProgression.m_VehicleProgression;
        for (int iKnight = 0; iKnight < garageVehProgList.Count; iKnight++)
        {
            vehProgression = garageProgManager.GetVehiculeProgressionByKnight( garageVehProgList[iKnight].m_Knight );

            for (int iPart = 0; iPart < garageVehProgList[iKnight].m_VehiclePartProgression.Length; iPart++)
            {
                VehiculePartProgression cVehProg = new VehiculePartProgression();
                cVehProg.CurrentLevel = garageVehProgList[iKnight].m_VehiclePartProgression[iPart].m_Level;
                cVehProg.IsBuilded = garageVehProgList[iKnight].m_VehiclePartProgression[iPart].m_IsBuilded;
                cVehProg.IsPlacedOnVehicule = garageVehProgList[iKnight].m_VehiclePartProgression[iPart].m_IsPlacedOnVehicle;
                cVehProg.UpgradeTimer = garageVehProgList[iKnight].m_VehiclePartProgression[iPart].m_UpgradeTimer;
                vehProgression.m_Parts.Add(cVehProg);
            }
        }
        garageProgManager = null;

        // ZoneProgressionSaveData
        ZoneProgressionManager zoneProgressionManager = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
        SingleZoneProgressionSaveData[] allZoneProgList = aData.m_ProgressionData.m_ZoneProgression.m_AllZoneProgression;
        for ( int i = 0; i < allZoneProgList.Length; i++ )
        {
            // Index i doubles as the zone id through the (EZone)i cast, so m_ActiveTouchPointZone
            // must be at least as long as the saved zone array. Only unlocked zones trigger
            // UnlockZone, and locked ones are left as they are.
            zoneProgressionManager.m_ActiveTouchPointZone[i] = allZoneProgList[i].m_IsTouchPointReady;
            if ( allZoneProgList[i].m_IsZoneUnlocked )
            {
                zoneProgressionManager.UnlockZone( (EZone)i, false );
            }
        }
        zoneProgressionManager.m_TouchPointVideoTimer = aData.m_ProgressionData.m_ZoneProgression.m_TouchPointVideoTimer;
        zoneProgressionManager.m_FirstTimeSerialized = aData.m_ProgressionData.m_ZoneProgression.m_FirstTimesSerialized;
        zoneProgressionManager = null;

        // Power Quest
        PowerQuestProgressionManager powerQuestProgManager = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression;
        // The progression array is rebuilt to the number of quest definitions. Saved statuses
        // beyond that count are ignored, and quests without a saved status keep the array's
        // default values; m_Status is written in place, so PowerQuestProgression has to be a value
        // type.
        powerQuestProgManager.m_PowerQuestProgressions = new PowerQuestProgression[ powerQuestProgManager.m_PowerQuests.m_Quests.Length ];
        PowerQuestStatus[] powerQuestStatusSaveData = aData.m_ProgressionData.m_PowerQuestProgressionSaveData.m_PowerQuestStatusList;
        for( int i = 0; i < powerQuestStatusSaveData.Length; i++ )
        {
            if ( i < powerQuestProgManager.m_PowerQuests.m_Quests.Length )
            {
                powerQuestProgManager.m_PowerQuestProgressions[i].m_Status = powerQuestStatusSaveData[i];
            }
        }
        powerQuestProgManager = null;

        // BossProgressionManager
        BossProgressionManager mergedBossProgression = ProgressionManager.Instance.BossProgressionManager;
        // The beaten-boss list is replaced by a fresh copy of the saved list rather than appended
        // to.
        mergedBossProgression.m_BossesBeaten = new System.Collections.Generic.List<EEnemy>();
        for (int i = 0; i < aData.m_ProgressionData.m_BossProgression.m_BossBeaten.Count; i++)
        {
            mergedBossProgression.m_BossesBeaten.Add(aData.m_ProgressionData.m_BossProgression.m_BossBeaten[i]);
        }
        mergedBossProgression.m_LastWeeklyBossTime = aData.m_ProgressionData.m_BossProgression.m_LastWeeklyBossTime;
        mergedBossProgression.m_CurrentWeeklyBossTime = aData.m_ProgressionData.m_BossProgression.m_CurrentWeeklyBossTime;
        mergedBossProgression.m_CurrentWeeklyBoss = aData.m_ProgressionData.m_BossProgression.m_CurrentWeeklyBoss;
        mergedBossProgression.m_IsCurrentWeeklyBossBeaten = aData.m_ProgressionData.m_BossProgression.m_IsCurrentWeeklyBossBeaten;
        mergedBossProgression = null;


        // Fortrex pos
        MonoSingleton<NavigationManager>.Instance.m_FortrexPos = aData.m_WorldMapFortrexPosition;

        // Inventory
        InventoryManager inventory = MonoSingleton<InventoryManager>.Instance;
        // Earned and spent amounts are set separately rather than as a net balance.
        inventory.Wallet.SetEarnedCurrencyByType(ECurrencyType.MemoryBit, aData.m_InventoryData.m_EarnedMemoryBits);
        inventory.Wallet.SetSpentCurrencyByType(ECurrencyType.MemoryBit, aData.m_InventoryData.m_SpentMemoryBits);
        for( int i = 0; i < aData.m_InventoryData.m_EquippedPowerList.Length; i++)
        {
            // Powers are placed by their saved slot index.
            inventory.SetPowerAtIndex(i, aData.m_InventoryData.m_EquippedPowerList[i]);
        }
        for (int i = 0; i < aData.m_InventoryData.m_BlueprintData.Count; i++)
        {
            Blueprint blueprint = aData.m_InventoryData.m_BlueprintData[i].m_Blueprint;
            int stackCount = aData.m_InventoryData.m_BlueprintData[i].m_StackCount;
            // A blueprint entry that resolved to null is logged and skipped rather than stopping
            // the load.
            if( blueprint == null)
            {
                Debug.Log("InventorySerializer::ReadBlueprintData unable to find blueprint");
            }
            else
            {
                // Stacks are rebuilt by adding the blueprint stackCount times, each add tagged
                // with the LoadSaveGame location; a count of 0 or less adds nothing.
                for(int j = 0; j < stackCount; j++)
                {
                    inventory.AddBlueprintToInventory(blueprint, EEconomyEventLocation.LoadSaveGame);
                }
            }
        }
        inventory = null;

        // Options
        OptionsManager optionsManager = MonoSingleton<OptionsManager>.Instance;
        optionsManager.Options.MusicVolume = aData.m_OptionsData.m_MusicVolume;
        optionsManager.Options.FXVolume = aData.m_OptionsData.m_FXVolume;
        optionsManager.Options.VOVolume = aData.m_OptionsData.m_VOVolume;
        optionsManager.Options.LanguageCode = aData.m_OptionsData.m_LanguageCode;
        // InitOptions runs after all four values are set, so they are applied together.
        optionsManager.InitOptions();
        optionsManager = null;

        // Tutorial
        TutorialManager tutorialManager = MonoSingleton<TutorialManager>.Instance;
        for( int i = 0; i < aData.m_TutorialData.m_CompletedTutorialStep.Count; i++)
        {
            // Saved steps are marked complete one by one before the current step index is
            // restored.
            tutorialManager.SetCompletedSingleTutorialFromSaveGame( aData.m_TutorialData.m_CompletedTutorialStep[i] );
        }
        tutorialManager.CurrentTutorialStepIndex = aData.m_TutorialData.m_CurrentTutorialStepIndex;
        tutorialManager = null;

        // Analytics
        AnalyticsManager analyticsManager = MonoSingleton<AnalyticsManager>.Instance;
        // Hands the saved session number and total duration to the analytics manager.
        analyticsManager.UpdateFromLoadedSaveGame( aData.m_AnalyticsData.m_LastGameSessionNumber, aData.m_AnalyticsData.m_LastGameSessionTotalDuration );
        analyticsManager = null;
    }
    #endregion

    //--------------------------------------------------------------------------
    // LOADING POPUP CALLBACK
    //--------------------------------------------------------------------------
    #region loading popup
    private void OnLoadSaveGamePopupClosed()
    {
        // Both saves are wiped before InitNewSaveGame writes a new one, and that new save holds
        // whatever state the managers have at this point.
        DeleteSaveGame();
        InitNewSaveGame();

        // Restart the load process if needed.
        if ( m_LoadSaveGameHandler != null )
        {
            // The stored handler runs once and is then cleared, so a later popup close cannot run
            // it a second time.
            m_LoadSaveGameHandler();
            m_LoadSaveGameHandler = null;
        }
    }
    #endregion


    //--------------------------------------------------------------------------
    // clear save game
    //--------------------------------------------------------------------------
    #region clear save game
    //--------------------------------------------------------------------------
    public void DeleteSaveGame()
    {
        // Local storage is always cleared; the cloud copy is cleared only for a logged-in user, so
        // a logged-out player keeps the cloud save.
        m_LocalStorage.Clear();

        if ( MonoSingleton<LegoIdManager>.Instance.IsLoggedIn )
        {
            m_CloudStorage.Clear();
        }
    }

    private void InitNewSaveGame()
    {
        MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_SaveGameTransaction + " Creating new save game.");
        Debug.Log( "Creating New Save Game..." );

        // Goes through the normal save path, so it is subject to the tutorial skip and the busy
        // check and writes the current manager state.
        SaveGameData( null );
    }

    private byte[] CreateSaveData()
    {
        // This empty array is only an initial value and is replaced by the stream contents below.
        byte[] savedGameBytes = new byte[0];

        //Serialize save game data.
        using ( MemoryStream memoryStream = new MemoryStream() )
        {          
            // The writer is disposed before ToArray, which flushes its output into the stream;
            // MemoryStream.ToArray still works after the writer has closed the stream.
            using ( BinaryWriter writer = new BinaryWriter( memoryStream ) )
            {
                m_SaveGameSerializer.WriteBinary( writer );
            }

            savedGameBytes = memoryStream.ToArray();
        }
        
        return savedGameBytes;
    }

    private SaveGameData LoadSavedData( byte[] aFileByteArray )
    {
        using (MemoryStream readMemoryStream = new MemoryStream(aFileByteArray))
        {
            using (BinaryReader reader = new BinaryReader(readMemoryStream))
            {
                // Any exception from the serializer propagates out of this method, which is how a
                // bad blob reaches LoadGameData's catch.
                return m_SaveGameSerializer.ReadSaveData(reader);
            }
        }
    }


    private DateTime ReadTimeStamp(BinaryReader aReader )
    {
        long timeStampAsLong;
        // The timestamp is read as one long and converted with DateTime.FromBinary.
        OptzSerializer<long>.Read(aReader, out timeStampAsLong);
        return DateTime.FromBinary(timeStampAsLong);
    }
    #endregion

    #region properties
    public bool TestLocalCloudStorage
    {
        get
        {
            // The getter resets the field to false and returns it, so this property always reads
            // false.
            m_TestLocalCloudStorage = false;
            return m_TestLocalCloudStorage;
        }
    }

    public string LegoIDUserName
    {
        // The user name comes from the local storage object, so it is available whether or not the
        // player is logged in.
        get { return m_LocalStorage.m_LegoIDUserName; }
    }
    #endregion
}
