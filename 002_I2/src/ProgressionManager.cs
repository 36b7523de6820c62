using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;

/// <summary>
/// Singleton root of player progression: owns the sub-managers plus the party, mission, XP and
/// knight unlock state.
/// </summary>
public class ProgressionManager : MonoSingleton<ProgressionManager>
{
	public PowerProgressionManager PowerProgression = new PowerProgressionManager ();
    public KnightProgressionManager KnightProgression = new KnightProgressionManager();
    public KnightEquipmentProgressionManager EquipmentProgression = new KnightEquipmentProgressionManager();
    public GarageProgressionManager GarageProgression = new GarageProgressionManager();
    public PowerQuestProgressionManager PowerQuestProgression;
    public ZoneProgressionManager ZoneProgression = new ZoneProgressionManager();
    public BossProgressionManager BossProgressionManager = new BossProgressionManager();

    public int MaxLevel = 100;

    //! Time from last reward collected for daily bonus.
    public PersistentTimer m_DailyBonusTimer = new PersistentTimer("DailyBonusTimer");

    public EDailyBonusStep m_DailyBonusStep;

    public int m_DailyBonusChoosedChest;

    public bool m_DailyBonusTutorialDone;

	//! Weight of processing the team level for Effective Power Calc
	public float m_EffectiveLevelTeamLevelWeight = 0.2f;

	//! Weight of processing the nexo level for Effective Power Calc
	public float m_EffectiveLevelPowerFamilyLevelWeight = 0.4f;

	//! Weight of processing the equipment level for Effective Power Calc
	public float m_EffectiveLevelEquipmentLevelWeight = 0.4f;



    List<int> m_CompletedRandomMissionList = new List<int>();

    List<EKnightType> mUnlockedPlayer = new List<EKnightType>();

    /// <summary>
    /// The capacity of 2 sets the party size; ClearParty fills the list up to capacity with None.
    /// </summary>
    List<EKnightType> mParty = new List<EKnightType>(2);

    int mFightWinCount;

    List<int> mMissionCompleted = new List<int>();

    /// <summary>
    /// -1 means no story mission has been completed.
    /// </summary>
    int m_HighestCompletedMissionOrder = -1;

    int mTeamLevel;
    int mEarnedXP;

	//! Tells wether or not the player is ready to use ChargeAttack, depends on story progression
	bool mIsChargeAttackUnlocked = true;

    public event Action<int> OnTeamlevelUp;

    public static PowerProgressionManager PowerProgressionManager {
		get { return Instance.PowerProgression; }
    }


    public static KnightProgressionManager KnightProgressionManager {
        get { return Instance.KnightProgression; }
    }


    public static KnightEquipmentProgressionManager EquipmentProgressionManager
    {
        get { return Instance.EquipmentProgression; }
    }


    public static GarageProgressionManager GarageProgressionManager {
		get { return Instance.GarageProgression; }
    }

    public int HighestCompletedMissionOrder
    {
        get { return m_HighestCompletedMissionOrder; }
        set { m_HighestCompletedMissionOrder = value; }
    }

    protected override void Init()
    {
    }

    /// <summary>
    /// Starts a fresh profile at level 1 with 0 XP. Clay is unlocked last, after the sub-managers
    /// it calls into are initialized.
    /// </summary>
    public void InitProgression()
    {
        mEarnedXP = 0;
        mTeamLevel = 1;
        MonoSingleton<CharacterLevelManager>.Instance.InitProgressionTables();
        EquipmentProgression.Init(MonoSingleton<InventoryManager>.Instance);
        KnightProgression.Init(this);
        ZoneProgression.Init();
        PowerQuestProgression.Init();
        BossProgressionManager.Init();

        ClearParty();
        UnlockInitialKnights();
    }
	
    /// <summary>
    /// Adds Clay without a duplicate check, so mUnlockedPlayer is expected to be empty.
    /// </summary>
    void UnlockInitialKnights()
    {
        mUnlockedPlayer.Add(EKnightType.Clay);
        KnightProgression.UpdateKnightProgressionDataFromTeamLevelAsync(EKnightType.Clay);
        EquipmentProgression.InitKnightProgression(EKnightType.Clay, false);
        GarageProgression.InitVehiculeProgression(EKnightType.Clay);
    }

    /// <summary>
    /// Resets the timer that keeps track of the daily upgrade reward and the "power reward available" indicator.
    /// </summary>
    public void ResetDailyBonusTimer()
    {
        m_DailyBonusTimer.Reset();
    }

    public void UnlockAllCharacters()
    {
        UnlockCharacter(EKnightType.Clay);
        UnlockCharacter(EKnightType.Lance);
        UnlockCharacter(EKnightType.Macy);
        UnlockCharacter(EKnightType.Aaron);
        UnlockCharacter(EKnightType.Axl);
    }

    /// <summary>
    /// None and already unlocked knights are ignored; sub-managers are set up only on the first
    /// unlock.
    /// </summary>
    public void UnlockCharacter(EKnightType aKnightType)
    {
        if (aKnightType == EKnightType.None)
        {
            return;
        }

        if (mUnlockedPlayer.IndexOf(aKnightType) == -1)
        {
            mUnlockedPlayer.Add(aKnightType);
            KnightProgression.UpdateKnightProgressionDataFromTeamLevelAsync(aKnightType);
            EquipmentProgression.InitKnightProgression(aKnightType, false);
            GarageProgression.InitVehiculeProgression(aKnightType);
        }
    }
	
    /// <summary>
    /// Processes a newly completed mission.
    /// Call this whenever a mission was won (and never for those missions that have been won before).
    /// </summary>
    /// <param name="aMissionID">The ID of the mission to be completed.</param>
    /// <param name="aMissionOrder">The order of the mission in the story.</param>
    public void CompleteMission(int aMissionID, int aMissionOrder)
    {
        // Duplicates are kept, which IsMissionCompletedMoreThanOnce relies on.
        mMissionCompleted.Add(aMissionID);
        // The highest order only ever grows.
        if (aMissionOrder > m_HighestCompletedMissionOrder)
        {
            m_HighestCompletedMissionOrder = aMissionOrder;
        }
    }

    /// <summary>
    /// Is the random mission been played.
    /// </summary>
    /// <returns><c>true</c>, if random mission completed, <c>false</c> otherwise.</returns>
    public bool IsRandomMissionCompleted(int aId)
    {
        return (m_CompletedRandomMissionList.IndexOf(aId) != -1);
    }

    /// <summary>
    /// Call this whenever a combat was won (and never for those you already won before).
    /// </summary>
    public void CompleteRandomMission(int aId)
    {
        m_CompletedRandomMissionList.Add(aId);
    }

    public void OnWinFight()
    {
        mFightWinCount++;
    }

    public int GetFightWinCount()
    {
        return mFightWinCount;
    }

    public ReadOnlyCollection<EKnightType> GetParty()
    {
        return mParty.AsReadOnly();
    }

    public void ClearParty()
    {
        // The first call sizes the list to its capacity; later calls only reset the slots.
        while (mParty.Count < mParty.Capacity)
        {
            mParty.Add(EKnightType.None);
        }
        for (int k = 0; k < mParty.Count; k++)
        {
            mParty[k] = EKnightType.None;
        }
    }

    // Adds player to first empty slot. If party is full, nothing happens.
    public void AddPlayerToParty(EKnightType aPlayer)
    {
        int i = 0;
        // Removing first means re-adding a member moves them to the first empty slot instead of
        // duplicating them.
        RemovePlayerFromParty(aPlayer);
        foreach (var item in mParty)
        {
            if (item == EKnightType.None)
                break;
            ++i;
        }

        // i equals Count when every slot is taken.
        if (i < mParty.Count)
        {
            mParty[i] = aPlayer;
        }
    }

    // removes a player from the party, if it's not in the party nothing happens
    public void RemovePlayerFromParty(EKnightType aPlayer)
    {
        if (mParty.Contains(aPlayer))
        {
            int i = mParty.IndexOf(aPlayer);
            mParty[i] = EKnightType.None;
        }
    }

    // Adds player to certain slot. Function may modify the slot index if player was already in party.
    // Player is replaced by "None" if slot index is bigger than party size.
    public void AddPlayerToPartySlotIndex(EKnightType aPlayer, int aSlotIndex)
    {
        //! Removes his entry in his colluerfull tab of current idx
        if (mParty.Contains(aPlayer))
        {
            int i = mParty.IndexOf(aPlayer);
            mParty[i] = EKnightType.None;
        }

        if (aSlotIndex < mParty.Count)
        {
            mParty[aSlotIndex] = aPlayer;
        }
    }

    // Returns the number of characters currently in the party
    public int GetPartyCount()
    {
        int lResult = 0;
        for (int i = 0; i < mParty.Count; i++)
        {
            if (mParty[i] != EKnightType.None)
            {
                lResult += 1;
            }
        }

        return lResult;
    }

    /// <summary>
    /// Returns last used knight.
    /// </summary>
    public EKnightType GetLastFirstUsedKnight()
    {
        // Falls back to Clay when the lead slot is empty.
        return mParty.Count > 0 && mParty[0] != EKnightType.None ? mParty[0] : EKnightType.Clay;
    }

    public ReadOnlyCollection<EKnightType> GetUnlockedPlayerList()
    {
        return  mUnlockedPlayer.AsReadOnly();
    }

    public bool IsKnightTypeUnlocked(EKnightType aKnightType)
    {
        return mUnlockedPlayer.Contains(aKnightType);
    }

    public bool IsMissionCompleted(int aMissionID)
    {
        return (mMissionCompleted.IndexOf(aMissionID) != -1);
    }

    public bool IsMissionCompletedMoreThanOnce(int aMissionID)
    {
        int lCount = 0;
        for (int k = 0; k < mMissionCompleted.Count; k++)
        {
            if (mMissionCompleted[k] == aMissionID)
            {
                lCount++;
                if (lCount > 1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsVehicleBuilt(EKnightType aKnightType)
    {
        return GarageProgression.GetVehiculeProgressionByKnight(aKnightType).IsVehiculeFullyBuilded();
    }

    public bool IsEquipmentBuilt(EKnightType aKnightType, EBlueprintEquipmentSlotType aBlueprintEquipmentSlotType)
    {
        return EquipmentProgressionManager.IsEquipmentAtMaxLevel(aKnightType, aBlueprintEquipmentSlotType);
    }

	public int OpenChestCount {get; set;}

    /// <summary>
    /// Adds the earned X p.
    /// </summary>
    /// <param name="aXPAmountEarned">A xp amount earned.</param>
    /// <param name="aSkipLevelUpAnim">If set to <c>true</c> the level up animation is skipped. Use this for tutorial only. You need to handle yourself what tutorial step to play then.</param>
    public bool AddEarnedXp(int aXPAmountEarned, bool aSkipLevelUpAnim = false)
    {
        bool lLevelUp = false;
        // Level is read from CharacterLevelManager before and after the XP is added; a level up is
        // a rise between the two reads.
        int lCurTeamLevel = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel;

        mEarnedXP += aXPAmountEarned;
        mTeamLevel = MonoSingleton<CharacterLevelManager>.Instance.CharacterLevel;

        lLevelUp = (mTeamLevel > lCurTeamLevel);

        if (lLevelUp && OnTeamlevelUp != null && !aSkipLevelUpAnim)
        {
            // Passes the level held before the gain. The return value still reports a level up
            // when the animation is skipped.
            OnTeamlevelUp(lCurTeamLevel);
        }

        return lLevelUp;
    }

    public int EarnedXP
    {
        get { return mEarnedXP; }
    }

    public int TeamLevel
    {
        get { return mTeamLevel; }
    }

	//! locks ChargeAttack
	public void LockChargeAttackForTutorial()
	{
		mIsChargeAttackUnlocked = false;
	}

	//! unlocks ChargeAttack
	public void UnlockChargeAttack()
	{
		mIsChargeAttackUnlocked = true;
	}

	public bool IsChargeAttackUnlocked
	{
		get { return mIsChargeAttackUnlocked; }
	}


	/// <summary>
	/// Weighted sum of the team level ratio, the power star ratio and the equipment level ratio, each in percent. The result is at least 1.
	/// </summary>
	public int ComputeEffectiveLevel()
	{
		// Each ratio is a truncated percent. E.g. level 25/100 gives 25, stars 269/1076 give 25,
		// equipment 100/500 gives 20, so 0.2×25 + 0.4×25 + 0.4×20 = 23. The weights sum to 1, so
		// full progress gives 100.
		int lTeamLevelRatio = (int)((float) this.TeamLevel / (float)this.MaxLevel * 100.0f);

		PowerProgressionManager lPPM = PowerProgressionManager;
		int lFullPowerLevel = lPPM.StarsTotalCount;
		int lPowerLevelRatio = (int)(lPPM.ComputeStarCount () * 100.0f / lFullPowerLevel);

		int lEquipMax = 500;
		int lEquipmentLevelRatio = (int)(this.EquipmentProgression.ComputeEquipmentLevel () * 100.0f / lEquipMax);
		
		int l_Result = (int)(m_EffectiveLevelTeamLevelWeight * lTeamLevelRatio 
			+ m_EffectiveLevelPowerFamilyLevelWeight * lPowerLevelRatio
			+ m_EffectiveLevelEquipmentLevelWeight * lEquipmentLevelRatio);

		// The floor of 1 keeps a new profile from reporting level 0.
		return Math.Max(1, l_Result);
	}

    public ReadOnlyCollection<int> CompletedMissionList
    {
        get { return mMissionCompleted.AsReadOnly(); }
    }

    public ReadOnlyCollection<int> CompletedRandomMissionList
    {
        get { return m_CompletedRandomMissionList.AsReadOnly(); }
    }

    /// <summary>
    /// Party, daily bonus, fight count, highest mission order and charge-attack flag are left as
    /// they are. Clay is re-unlocked after the list is cleared, as UnlockInitialKnights expects.
    /// </summary>
    public void ClearCurrentProgression()
    {
        mEarnedXP = 0;
        mTeamLevel = 1;
        mUnlockedPlayer.Clear();
        KnightProgression.ClearCurrentProgression();
        PowerProgression.ClearProgression();
        EquipmentProgression.ClearCurrentProgression();
        GarageProgression.ClearCurrentProgression();
        m_CompletedRandomMissionList.Clear();
        mMissionCompleted.Clear();
        ZoneProgression.ClearCurrentProgression();
        BossProgressionManager.ClearCurrentProgression();
        MonoSingleton<NavigationManager>.Instance.ClearFortrexPosition();
        UnlockInitialKnights();
    }

    /// <summary>
    /// Run after save data has been loaded.
    /// </summary>
    public void SetupAfterLoadedSaveGame()
    {
        EquipmentProgression.SetupProgressionAfterLoadedSaveData();
        ZoneProgression.SetupProgressionAfterLoadedSaveData();
    }
}
