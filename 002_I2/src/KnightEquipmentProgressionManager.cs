/*
 * Tracks each knight's equipment upgrades across four slots, using per-knight, per-slot level
 * tables and a shared tier table. Init must run first to build the table lookup.
 * InitKnightProgression then creates a knight's state and fills each slot's next-level cost and
 * tier range. UpgradeEquipment checks affordability, pays in MemoryBit currency and blueprints,
 * and queues the slot in three parallel lists until its timer completes. Currency-priced levels
 * then finish at once, while blueprint-priced levels wait for PickupUpgradedEquipment. Events
 * report ready and completed upgrades, and the Stats region sums slot bonuses into combat values.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using FrimaEngine;

/// <summary>
/// The five public table sets and the tier table are inputs. Everything private below is created by
/// Init, so no other method may run before it.
/// </summary>
[System.Serializable]
public class KnightEquipmentProgressionManager
{
    public KnightEquipmentProgressionTables ClayProgression;
    public KnightEquipmentProgressionTables AxlProgression;
    public KnightEquipmentProgressionTables AaronProgression;
    public KnightEquipmentProgressionTables LanceProgression;
    public KnightEquipmentProgressionTables MacyProgression;
    /// <summary>
    /// Element i is the highest equipment level in tier i. For example, {10, 20, 30} puts levels
    /// 1-10 in tier 0 and levels 11-20 in tier 1. The lookups take the first element not below a
    /// level, so the values are read as ascending.
    /// </summary>
    public int[] EquipmentTierByEquipmentLevel;

    /// <summary>
    /// Runtime state per knight. Entries are added only by InitKnightProgression, and most lookups
    /// index this directly, so they throw KeyNotFoundException for a knight not yet initialised.
    /// </summary>
    private Dictionary<EKnightType, KnightEquipmentProgression> mCurrentProgression;
    private Dictionary<EKnightType, KnightEquipmentProgressionTables> mProgressionTablesByKnight;
    /// <summary>
    /// These three lists are parallel: one index holds a single in-progress upgrade's slot data,
    /// knight and slot. They are always added to, removed from and cleared together.
    /// </summary>
    private List<KnightEquipmentProgressionData> mUpgradingEquipmentList;
    private List<EKnightType> mKnightUpgradingList;
    private List<EBlueprintEquipmentSlotType> mSlotUpgradingList;
    private InventoryManager mInventoryManager;

    /// <summary>
    /// Raised when a blueprint-priced upgrade's timer ends; the item then waits for
    /// PickupUpgradedEquipment.
    /// </summary>
    public event Action<EBlueprintEquipmentSlotType, EKnightType, KnightEquipmentProgressionData> OnKnightEquipmentUpgradeReady;
    /// <summary>
    /// Raised after an upgrade is applied. The bool is true when the upgrade came from
    /// PickupUpgradedEquipment and false when a currency-priced upgrade finished on its own.
    /// </summary>
    public event Action<EBlueprintEquipmentSlotType, EKnightType, KnightEquipmentProgressionData, bool> OnKnightEquipmentUpgradeComplete;

    /// <summary>
    /// Each of the five table sets is initialised and keyed by knight type. A knight type without
    /// an entry here makes every table lookup for it throw.
    /// </summary>
    public void Init(InventoryManager inventoryManager)
    {
        mInventoryManager = inventoryManager;

        mCurrentProgression = new Dictionary<EKnightType, KnightEquipmentProgression>(5);
        mUpgradingEquipmentList = new List<KnightEquipmentProgressionData>();
        mKnightUpgradingList = new List<EKnightType>();
        mSlotUpgradingList = new List<EBlueprintEquipmentSlotType>();

        mProgressionTablesByKnight = new Dictionary<EKnightType, KnightEquipmentProgressionTables>(5);

        ClayProgression.Init();
        mProgressionTablesByKnight[EKnightType.Clay] = ClayProgression;

        AxlProgression.Init();
        mProgressionTablesByKnight[EKnightType.Axl] = AxlProgression;

        AaronProgression.Init();
        mProgressionTablesByKnight[EKnightType.Aaron] = AaronProgression;

        LanceProgression.Init();
        mProgressionTablesByKnight[EKnightType.Lance] = LanceProgression;

        MacyProgression.Init();
        mProgressionTablesByKnight[EKnightType.Macy] = MacyProgression;
    }

    /// <summary>
    /// Forgets every knight's state and the upgrade queue. The tables built by Init stay, so
    /// InitKnightProgression can be called again afterwards.
    /// </summary>
    public void ClearCurrentProgression()
    {
        mCurrentProgression.Clear();
        mUpgradingEquipmentList.Clear();
        mKnightUpgradingList.Clear();
        mSlotUpgradingList.Clear();
    }

    /// <summary>
    /// Creates a knight's slot state only once. A second call leaves the existing state alone, or
    /// calls Reset on it when aClearIfExist is true; either way it returns without recomputing
    /// next-level or stat data.
    /// </summary>
    public void InitKnightProgression(EKnightType aKnight, bool aClearIfExist = false)
    {
        if (mCurrentProgression.ContainsKey(aKnight))
        {
            if (aClearIfExist)
            {
                mCurrentProgression[aKnight].Reset();
            }
            return;
        }

        KnightEquipmentProgression progressionData = new KnightEquipmentProgression();
        // Stored before the two setup calls because they read the knight back from
        // mCurrentProgression. With the order swapped, the first lookup would throw.
        mCurrentProgression[aKnight] = progressionData;

        InitNextLevelProgressionData(aKnight, progressionData);
        InitEquipmentSlotStatModifierData(aKnight, progressionData);
    }

    /// <summary>
    /// Writes each slot's next-level data to aProgression but tier ranges to the instance stored
    /// for the knight, so the knight must already be in mCurrentProgression. When called from
    /// InitKnightProgression, both are the same object.
    /// </summary>
    public void InitNextLevelProgressionData(EKnightType aKnightType, KnightEquipmentProgression aProgression)
    {
        KnightEquipmentProgression currentKnightProgression = mCurrentProgression[aKnightType];

        for (int equipmentSlotIndex = 0; equipmentSlotIndex < 4; equipmentSlotIndex++)
        {
            // Slot enum values 0 to 3 are taken as the four equipment slots.
            EBlueprintEquipmentSlotType currentEquipmentSlotType = (EBlueprintEquipmentSlotType)equipmentSlotIndex;
            InitNextEquipmentLevelBySlot(aKnightType, aProgression, currentEquipmentSlotType);
            KnightEquipmentProgressionData currentSlotProgressionData = currentKnightProgression.ProgressionByEquipmentSlot[(int)currentEquipmentSlotType];
            UpdateEquipmentTierLevelData(currentSlotProgressionData);
        }
    }

    /// <summary>
    /// Copies each slot table's modifier category, first and second modifier types and their
    /// maximum values into the matching slot data. It runs when a knight is created and again after
    /// a save is loaded.
    /// </summary>
    private void InitEquipmentSlotStatModifierData(EKnightType aKnightType, KnightEquipmentProgression aProgression)
    {
        for(int equipmentSlotIndex = 0; equipmentSlotIndex < 4; equipmentSlotIndex++)
        {
            EBlueprintEquipmentSlotType currentEquipmentSlotType = (EBlueprintEquipmentSlotType)equipmentSlotIndex;
            KnightEquipmentProgressionTables equipmentTables = mProgressionTablesByKnight[aKnightType];
            EquipmentProgressionTable slotTable = equipmentTables.ProgressionTableByEquipmentSlot[currentEquipmentSlotType];
            KnightEquipmentProgressionData slotProgressionData = aProgression.ProgressionByEquipmentSlot[equipmentSlotIndex];
            slotProgressionData.SetFirstStatModifierType(slotTable.ModifierBonusCategory, slotTable.FirstModifierBonusType);
            slotProgressionData.SetSecondStatModifierType(slotTable.ModifierBonusCategory, slotTable.SecondModifierBonusType);
            slotProgressionData.UpdateMaxStatsValue(slotTable.Max1stModifierValue, slotTable.Max2ndModifierValue);
        }
    }

    /// <summary>
    /// When aNextLevelData is null, the entry is looked up from the slot's current level, and the
    /// blueprint count that lookup also returns is discarded. A null entry, meaning the slot is at
    /// its maximum, is still passed on together with the maximum level.
    /// </summary>
    private void InitNextEquipmentLevelBySlot(EKnightType aKnightType, KnightEquipmentProgression aProgression, EBlueprintEquipmentSlotType aSlotType, ItemProgressionEntry aNextLevelData = null)
    {
        int maximumSlotLevel = GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType);
        int bluepritnCountToNextLevel = 0;
        ItemProgressionEntry nextLevelInfo = aNextLevelData == null ? GetNextLevelProgressionInfoForSlot(aSlotType, aKnightType, out bluepritnCountToNextLevel) : aNextLevelData;
        aProgression.UpdateNextLevelProgression(aSlotType, nextLevelInfo, maximumSlotLevel);
    }

    /// <summary>
    /// Finds the first tier whose top level is at or above the slot level, then stores that tier
    /// and its level range. With tiers {10, 20, 30}, level 15 gives tier 1 with min 11 and max 20,
    /// and level 10 gives tier 0 with min 1 and max 10. Above the last tier nothing matches, and
    /// UnlockedTier keeps its previous value.
    /// </summary>
    private void UpdateEquipmentTierLevelData(KnightEquipmentProgressionData aProgressionData)
    {
        for(int tierIndex = 0; tierIndex < EquipmentTierByEquipmentLevel.Length; tierIndex++)
        {
            if(EquipmentTierByEquipmentLevel[tierIndex]>= aProgressionData.Level)
            {
                aProgressionData.UnlockedTier = tierIndex;
                break;
            }
        }
        int tier = aProgressionData.UnlockedTier;
        int minLevel = 1;
        // Tier 0 has no lower tier, so its range starts at level 1.
        if (tier - 1 >= 0)
        {
            minLevel = (EquipmentTierByEquipmentLevel[tier-1]+1);
        }
        aProgressionData.CurrentTierMinLevel = minLevel;
        aProgressionData.CurrentTierMaxLevel = GetEquipmentTierMaxLevel(tier);
    }

    /// <summary>
    /// Levels are 1-based and a level's entry sits at index level - 1, so Table[currentLevel] is
    /// the entry for the next level. At the maximum level, which equals the table length, the
    /// result is null. aBlueprintCount is always set: it is the cost of the first blueprint-priced
    /// level from the next one onward, or 0.
    /// </summary>
    public ItemProgressionEntry GetNextLevelProgressionInfoForSlot(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, out int aBlueprintCount)
    {
        int currentLevel = GetCurrentEquipmentSlotLevelForKnight(aSlotType, aKnightType);
        KnightEquipmentProgressionTables equipmentTablesForSelectedKnight = mProgressionTablesByKnight[aKnightType];
        EquipmentProgressionTable equipmentProgresssionTable = equipmentTablesForSelectedKnight.ProgressionTableByEquipmentSlot[aSlotType];

        int maximumSlotLevel = GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType);
        ItemProgressionEntry nextLevelProgressionEntry = null;
        if (currentLevel != maximumSlotLevel)
        {
            nextLevelProgressionEntry = equipmentProgresssionTable.Table[currentLevel];
        }
        aBlueprintCount = FindNextUpgradeBlueprintCount(equipmentProgresssionTable, currentLevel);
        return nextLevelProgressionEntry;
    }

    /// <summary>
    /// Scans from index aLevel, which is the next level's entry, to the end of the table. Example:
    /// at level 3, with entries 3 and 4 priced in currency and entry 5 costing 8 blueprints, it
    /// returns 8. With no blueprint entry left, it returns 0.
    /// </summary>
    private int FindNextUpgradeBlueprintCount(EquipmentProgressionTable aTable, int aLevel)
    {
        int nextBlueprintLevelCost = 0;
        
        for (int level = aLevel; level < aTable.Table.Length; level++)
        {
            if (aTable.Table[level].Currency == EItemType.Blueprint)
            {
                nextBlueprintLevelCost = aTable.Table[level].Cost;
                break;
            }
        }
        return nextBlueprintLevelCost;
    }

    public int GetCurrentEquipmentSlotLevelForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        int equipmentSlotLevel = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot[(int)aSlotType].Level;
        return equipmentSlotLevel;
    }

    /// <summary>
    /// Returns the result of the first affordability check, and nothing is spent when it is false.
    /// A currency level, or a blueprint level already marked paid, is charged and queued. Its timer
    /// then completes the upgrade, or the upgrade completes at once when the duration is zero.
    /// </summary>
    public bool UpgradeEquipment(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        ItemProgressionEntry nextLevelData = null;
        bool canUpgrade = CanUpdateEquipmentInternal(aSlotType, aKnightType, out nextLevelData);

        if (canUpgrade)
        {
            KnightEquipmentProgression aKnightProgression = mCurrentProgression[aKnightType];
            KnightEquipmentProgressionData nextEquipmentSlotProgression = aKnightProgression.ProgressionByEquipmentSlot[(int)aSlotType];
            if ((nextEquipmentSlotProgression.NextLevelCurrencyType == EItemType.Blueprint && nextEquipmentSlotProgression.BlueprintCostPaidForNextTier) || nextEquipmentSlotProgression.NextLevelCurrencyType == EItemType.Currency)
            {
                RemoveUsedResourceForUpgrade(aSlotType, aKnightType, nextEquipmentSlotProgression);

                mUpgradingEquipmentList.Add(nextEquipmentSlotProgression);
                mKnightUpgradingList.Add(aKnightType);
                mSlotUpgradingList.Add(aSlotType);

                // A positive duration registers OnTimerCompleted with TimeManager, and the slot
                // stays in the upgrade lists until that callback fires.
                if (nextEquipmentSlotProgression.UpgradeTimer.Duration.TotalMilliseconds > 0)
                {
                    TimeManager.Instance.RegisterTimerListener(nextEquipmentSlotProgression.UpgradeTimer, OnTimerCompleted, true);
                }
                else
                {
                    // With no duration, the upgrade completes now; OnTimerCompleted finds the
                    // entry added just above.
                    OnTimerCompleted(nextEquipmentSlotProgression.UpgradeTimer);
                }
            }
            else
            {
                // A blueprint level not yet marked paid is marked here. The method then calls
                // itself, which repeats the check and takes the charging branch above.
                nextEquipmentSlotProgression.BlueprintCostPaidForNextTier = true;
                UpgradeEquipment(aSlotType, aKnightType);
            }
        }
        return canUpgrade;
    }

    /// <summary>
    /// Both paths debit UpgradeCost in MemoryBit. A blueprint level also consumes blueprints equal
    /// to the cost of the first level past the current tier, as computed by
    /// GetEquipmentSlotNextTierLevelUpgradeCost. Any other currency type charges nothing.
    /// </summary>
    private void RemoveUsedResourceForUpgrade(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgressionData)
    {
        switch (aProgressionData.NextLevelCurrencyType)
        {
            case EItemType.Currency:
                mInventoryManager.Wallet.DebitCurrencyByType(ECurrencyType.MemoryBit, aProgressionData.UpgradeCost, EEconomyEventLocation.KnightUpgradeScreen);
                break;
            case EItemType.Blueprint:
                mInventoryManager.ConsumeBlueprintForKnightEquipmentSlot(aKnightType, aSlotType, GetEquipmentSlotNextTierLevelUpgradeCost(aKnightType, aSlotType));
                mInventoryManager.Wallet.DebitCurrencyByType(ECurrencyType.MemoryBit, aProgressionData.UpgradeCost, EEconomyEventLocation.KnightUpgradeScreen);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Knight and slot are read before the three RemoveAt calls, which keep the parallel lists
    /// aligned. After CompleteUpgrade, a blueprint-priced slot only raises
    /// OnKnightEquipmentUpgradeReady and waits for collection. Any other slot is finished
    /// immediately as a non-pickup completion.
    /// </summary>
    private void OnItemUpdateTimerCompleted(int aCompletedItemIndex)
    {
        EKnightType upgradingKnightType = mKnightUpgradingList[aCompletedItemIndex];
        EBlueprintEquipmentSlotType upgradingEquipmentSlot = mSlotUpgradingList[aCompletedItemIndex];
        mUpgradingEquipmentList.RemoveAt(aCompletedItemIndex);
        mKnightUpgradingList.RemoveAt(aCompletedItemIndex);
        mSlotUpgradingList.RemoveAt(aCompletedItemIndex);
        KnightEquipmentProgressionData aSlotData = mCurrentProgression[upgradingKnightType].ProgressionByEquipmentSlot[(int)upgradingEquipmentSlot];
        aSlotData.CompleteUpgrade();

        if (aSlotData.NextLevelCurrencyType == EItemType.Blueprint)
        {
            if (OnKnightEquipmentUpgradeReady!=null)
            {
                OnKnightEquipmentUpgradeReady(upgradingEquipmentSlot, upgradingKnightType, aSlotData);
            }
        }
        else
        {
            CompleteItemUpgrade(upgradingEquipmentSlot, upgradingKnightType, false);
        }
    }

    /// <summary>
    /// Does nothing unless the slot's next level is blueprint-priced and its upgrade is ready to
    /// collect. Otherwise the upgrade is completed as a pickup.
    /// </summary>
    public void PickupUpgradedEquipment(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        KnightEquipmentProgressionData aSlotData = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot[(int)aSlotType];
        if(aSlotData.NextLevelCurrencyType== EItemType.Blueprint && aSlotData.IsUpgradeReadyToCollect)
        {
            CompleteItemUpgrade(aSlotType, aKnightType, true);
        }
    }

    /// <summary>
    /// After EndUpgrade, a slot below its maximum gets its next-level entry and tier range
    /// recomputed from its current Level; at the maximum these stay as they were. The completion
    /// event is raised in both cases.
    /// </summary>
    private void CompleteItemUpgrade(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, bool aFullEquipmentUpgrade)
    {
        KnightEquipmentProgressionData aSlotData = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot[(int)aSlotType];
        aSlotData.EndUpgrade();

        if (!aSlotData.HasReachMaximumLevel())
        {
            ItemProgressionEntry nextLevelData = null;
            int bluePrintCount = 2;
            nextLevelData = GetNextLevelProgressionInfoForSlot(aSlotType, aKnightType, out bluePrintCount);
            InitNextEquipmentLevelBySlot(aKnightType, mCurrentProgression[aKnightType], aSlotType, nextLevelData);
            UpdateEquipmentTierLevelData(aSlotData);

        }
        if (OnKnightEquipmentUpgradeComplete != null)
        {
            OnKnightEquipmentUpgradeComplete(aSlotType, aKnightType, aSlotData, aFullEquipmentUpgrade);
        }
    }

    /// <summary>
    /// Returns false when there is no next entry (the slot is at max level) or when the entry's
    /// currency is neither type. Currency levels need the wallet to cover the entry's Cost in
    /// MemoryBit. Blueprint levels need the slot's blueprint stock to reach the first blueprint
    /// cost from the next level on; for example, owning 5 against a cost of 8 fails.
    /// </summary>
    private bool CanUpdateEquipmentInternal(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, out ItemProgressionEntry aProgressionDataOut)
    {
        bool canUpgradeEquipment = false;
        int blueprintCount=2;
        aProgressionDataOut = GetNextLevelProgressionInfoForSlot(aSlotType, aKnightType, out blueprintCount);
        if (aProgressionDataOut!=null)
        {
            switch (aProgressionDataOut.Currency)
            {
                case EItemType.Currency:
                    canUpgradeEquipment = mInventoryManager.Wallet.CanDebitCurrencyByType(ECurrencyType.MemoryBit, aProgressionDataOut.Cost);
                    break;
                case EItemType.Blueprint:
                    int blueprintCountAvailable = mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(aKnightType, aSlotType);
                    canUpgradeEquipment = blueprintCountAvailable >= blueprintCount;
                    break;
                default:
                    break;
            }
        }
        return canUpgradeEquipment;
    }

    /// <summary>
    /// Runs the same check UpgradeEquipment performs, without spending anything.
    /// </summary>
    public bool CanUpdateEquipment(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        ItemProgressionEntry nextLevelData = null;
        return CanUpdateEquipmentInternal(aSlotType, aKnightType, out nextLevelData);
    }

    /// <summary>
    /// The table length is the maximum level, since levels 1 to Length map to indexes 0 to Length -
    /// 1.
    /// </summary>
    public int GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        KnightEquipmentProgressionTables equipmentTablesForSelectedKnight = mProgressionTablesByKnight[aKnightType];
        EquipmentProgressionTable equipmentProgresssionTable = equipmentTablesForSelectedKnight.ProgressionTableByEquipmentSlot[aSlotType];
        return equipmentProgresssionTable.Table.Length;
    }

    /// <summary>
    /// Unlike the other getters, this returns null for a knight not yet initialised instead of
    /// throwing.
    /// </summary>
    public KnightEquipmentProgression GetKnightProgression(EKnightType aKnightType)
    {
        KnightEquipmentProgression progression = null;
        if (mCurrentProgression.ContainsKey(aKnightType))
        {
            progression = mCurrentProgression[aKnightType];
        }
        return progression;
    }

    public KnightEquipmentProgressionData GetEquipmentSlotProgressionForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        KnightEquipmentProgression progression = mCurrentProgression[aKnightType];
        return progression.ProgressionByEquipmentSlot[(int)aSlotType];
    }

    /// <summary>
    /// Returns the top level of the given tier, or 0 when the tier is past the end of the tier
    /// table.
    /// </summary>
    public int GetEquipmentTierMaxLevel(int aEquipmentTier)
    {
        int maxTierEquipmentlevel = 0;
        if (aEquipmentTier<  EquipmentTierByEquipmentLevel.Length)
        {
            maxTierEquipmentlevel = EquipmentTierByEquipmentLevel[aEquipmentTier];
        }
        return maxTierEquipmentlevel;
    }

    /// <summary>
    /// Uses the same first-match search as UpdateEquipmentTierLevelData, but a level above every
    /// tier returns 0 instead of keeping a prior tier. With {10, 20, 30}, level 25 gives 2 and
    /// level 40 gives 0.
    /// </summary>
    public int GetEquipmentTierByEquipmentLevel(int aEquipmentLevel)
    {
        int tierMax = 0;
        for (int tierIndex = 0; tierIndex < EquipmentTierByEquipmentLevel.Length; tierIndex++)
        {
            if (aEquipmentLevel <= EquipmentTierByEquipmentLevel[tierIndex])
            {
                tierMax = tierIndex;
                break;
            }
        }
        return tierMax;
    }


    /// <summary>
    /// Compares against the MaxLevel held in the slot data rather than the table length.
    /// </summary>
    public bool IsEquipmentAtMaxLevel(EKnightType aKnightType, EBlueprintEquipmentSlotType aEquipmentSlot)
    {
        KnightEquipmentProgressionData progressionData = GetEquipmentSlotProgressionForKnight(aEquipmentSlot, aKnightType);
        return progressionData.Level == progressionData.MaxLevel; 
    }

    /// <summary>
    /// Returns the cost of the first level past the current tier, capped at the slot's MaxLevel; at
    /// max level it uses the tier's top level instead. With a tier top of 10 and MaxLevel 30, an
    /// unmaxed slot reads level 11, which is Table[10].Cost. With a tier top of 30, level 31 is
    /// clamped to 30.
    /// </summary>
    public int GetEquipmentSlotNextTierLevelUpgradeCost(EKnightType aKnight, EBlueprintEquipmentSlotType aSlotType)
    {
        KnightEquipmentProgression progression = mCurrentProgression[aKnight];
        KnightEquipmentProgressionData progressionData = progression.ProgressionByEquipmentSlot[(int)aSlotType];
        int tierMaxLevel = GetEquipmentTierMaxLevel(progressionData.UnlockedTier);
        int nextLevel = progressionData.HasReachMaximumLevel() ? tierMaxLevel : tierMaxLevel + 1;
        nextLevel = Math.Min(progressionData.MaxLevel, nextLevel);
        ItemProgressionEntry data = GetEquipmentLevelProgressionForKnight(aSlotType, aKnight, nextLevel);
        return data.Cost;
    }

    #region Stats

    /// <summary>
    /// Adds the attack bonuses of the weapon and shoulder pad slots as floats and truncates the
    /// sum, so 2.6 + 3.7 gives 6, not 7.
    /// </summary>
    public int GetEquipmentAttackPowerBonus(EKnightType aKnightType)
    {
        KnightEquipmentProgressionData[] equipmentProgression = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot;
        float totalAttackBonus = equipmentProgression[(int)EBlueprintEquipmentSlotType.Weapon].GetStatBonusByStatModifierType(EStatModifierType.Attack);
        totalAttackBonus += equipmentProgression[(int)EBlueprintEquipmentSlotType.ShoulderPads].GetStatBonusByStatModifierType(EStatModifierType.Attack);

        return (int)totalAttackBonus;
    }

    /// <summary>
    /// Uses the same two slots as attack, but returns the float sum without truncation.
    /// </summary>
    public float GetEquipmentCritChanceBonus(EKnightType aKnightType)
    {
        KnightEquipmentProgressionData[] equipmentProgression = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot;
        float totalCriticalChance = equipmentProgression[(int)EBlueprintEquipmentSlotType.Weapon].GetStatBonusByStatModifierType(EStatModifierType.CriticalChance);
        totalCriticalChance += equipmentProgression[(int)EBlueprintEquipmentSlotType.ShoulderPads].GetStatBonusByStatModifierType(EStatModifierType.CriticalChance);

        return totalCriticalChance;
    }

    /// <summary>
    /// The armor and helmet slots supply hit points, and the float sum is truncated to int.
    /// </summary>
    public int GetEquipmentHitPointBonus(EKnightType aKnightType)
    {
        KnightEquipmentProgressionData[] equipmentProgression = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot;
        float hitPoints = equipmentProgression[(int)EBlueprintEquipmentSlotType.Armor].GetStatBonusByStatModifierType(EStatModifierType.HitPoint);
        hitPoints += equipmentProgression[(int)EBlueprintEquipmentSlotType.Helmet].GetStatBonusByStatModifierType(EStatModifierType.HitPoint);

        return (int)hitPoints;
    }

    /// <summary>
    /// Defense comes from the same armor and helmet slots and is also truncated.
    /// </summary>
    public int GetEquipmentDefenseBonus(EKnightType aKnightType)
    {
        KnightEquipmentProgressionData[] equipmentProgression = mCurrentProgression[aKnightType].ProgressionByEquipmentSlot;
        float defense = equipmentProgression[(int)EBlueprintEquipmentSlotType.Armor].GetStatBonusByStatModifierType(EStatModifierType.Defense);
        defense += equipmentProgression[(int)EBlueprintEquipmentSlotType.Helmet].GetStatBonusByStatModifierType(EStatModifierType.Defense);

        return (int)defense;
    }

    #endregion

    ///
    /// Compute the total equipment level of all knights
    ///
    public int ComputeEquipmentLevel()
    {
        // Only knights present in mCurrentProgression count. For example, two knights with slot
        // levels 3, 3, 2, 1 and 1, 1, 1, 1 give 13.
        int totalEquipmentLevel = 0;
        foreach (KeyValuePair<EKnightType, KnightEquipmentProgression> progression in mCurrentProgression)
        {
            KnightEquipmentProgressionData[] knightslots = progression.Value.ProgressionByEquipmentSlot;
            for (int i = 0; i < knightslots.Length; ++i)
            {
                totalEquipmentLevel += knightslots[i].Level;
            }
        }
        return totalEquipmentLevel;
    }

    #region Save Data Aggregator

    /// <summary>
    /// Knights whose state reports IsInitialized as false are skipped. The rest get their level
    /// entries, tier ranges, upgrade queue entries and stat modifiers rebuilt from their saved
    /// levels.
    /// </summary>
    public void SetupProgressionAfterLoadedSaveData()
    {
        foreach (KeyValuePair<EKnightType, KnightEquipmentProgression> kvp in mCurrentProgression)
        {
            KnightEquipmentProgression knightProgression = kvp.Value;
            if (!knightProgression.IsInitialized)
            {
                continue;
            }

            SetupKnightProgressionAfterLoadedSaveData(kvp.Key, knightProgression);
        }
    }

    /// <summary>
    /// Each slot's Level must be at least 1, since its entry is read at index Level - 1. Below the
    /// maximum, the next entry is the one for Level + 1; at the maximum, the current entry is
    /// passed as the next one too.
    /// </summary>
    private void SetupKnightProgressionAfterLoadedSaveData(EKnightType aKnightType, KnightEquipmentProgression aKnightProgression)
    {
        for (int i = 0, c = aKnightProgression.ProgressionByEquipmentSlot.Length; i < c; ++i)
        {
            EBlueprintEquipmentSlotType equipmentSlotType = (EBlueprintEquipmentSlotType)i;
            int maxLevel = GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(equipmentSlotType, aKnightType);
            KnightEquipmentProgressionData equipmentSlot = aKnightProgression.ProgressionByEquipmentSlot[i];

            ItemProgressionEntry equipmentUpgradeData = GetEquipmentLevelProgressionForKnight(equipmentSlotType, aKnightType, equipmentSlot.Level);

            ItemProgressionEntry nextEquipmentUpgradeData = equipmentSlot.Level < maxLevel
                                                        ? GetEquipmentLevelProgressionForKnight(equipmentSlotType, aKnightType, equipmentSlot.Level + 1)
                                                        : equipmentUpgradeData;


            equipmentSlot.SetupAfterLoadedSaveGame(equipmentSlot.Level, equipmentUpgradeData, nextEquipmentUpgradeData);
            UpdateEquipmentTierLevelData(equipmentSlot);

            // If it has an ongoing timer, add it into the upgrading lists
            if (equipmentSlot.UpgradeTimer.Ongoing)
            {
                mUpgradingEquipmentList.Add(equipmentSlot);
                mKnightUpgradingList.Add(aKnightType);
                mSlotUpgradingList.Add((EBlueprintEquipmentSlotType)i);
            }
        }
        // Runs once after the slot loop and fills the stat modifier data for slot indexes 0 to 3.
        InitEquipmentSlotStatModifierData(aKnightType, aKnightProgression);
    }

    #endregion

    /// <summary>
    /// Maps a 1-based level to its table entry; an aLevel of 0 or one above the table length throws
    /// IndexOutOfRangeException.
    /// </summary>
    private ItemProgressionEntry GetEquipmentLevelProgressionForKnight(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, int aLevel)
    {
        KnightEquipmentProgressionTables progressionTablesByKnight = mProgressionTablesByKnight[aKnightType];
        EquipmentProgressionTable equipmentProgressionTable = progressionTablesByKnight.ProgressionTableByEquipmentSlot[aSlotType];

        return equipmentProgressionTable.Table[aLevel - 1];
    }

    /// <summary>
    /// Finds the first queued upgrade whose UpgradeTimer == aTimer, completes it, unregisters this
    /// listener for that timer and stops. A timer not in the queue changes nothing.
    /// </summary>
    public void OnTimerCompleted(PersistentTimer aTimer)
    {
        for (int itemIndex = 0; itemIndex < mUpgradingEquipmentList.Count; ++itemIndex)
        {
            KnightEquipmentProgressionData progressionData = mUpgradingEquipmentList[itemIndex];
            if (progressionData.UpgradeTimer == aTimer)
            {
                OnItemUpdateTimerCompleted(itemIndex);
                TimeManager.Instance.UnregisterTimerListener(aTimer, OnTimerCompleted);
                itemIndex--;
                break;
            }
        }
    }

    /// <summary>
    /// Returns the blueprints still to gather for the slot: every blueprint cost in its table minus
    /// those already counted as collected.
    /// </summary>
    public int GetTotalBlueprintNecessaryUntilMaxLevel(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType)
    {
        KnightEquipmentProgressionTables equipmentTablesForSelectedKnight = mProgressionTablesByKnight[aKnightType];
        EquipmentProgressionTable equipmentProgresssionTable = equipmentTablesForSelectedKnight.ProgressionTableByEquipmentSlot[aSlotType];

        KnightEquipmentProgressionData currentEquipmentData = GetEquipmentSlotProgressionForKnight(aSlotType, aKnightType);

        int totalBlurprintNecessary = 0;
        int totalCollectedBlueprint = 0;
        ItemProgressionEntry equipmentLevelData = null;
        bool requireACollectedBlueprint = false;

        // The first pass adds every blueprint-priced entry in the table to the total.
        for (int levelIndex = 0; levelIndex < equipmentProgresssionTable.Table.Length; ++levelIndex)
        {
            equipmentLevelData = equipmentProgresssionTable.Table[levelIndex];
            if (equipmentLevelData.Currency == EItemType.Blueprint)
            {
                totalBlurprintNecessary += equipmentLevelData.Cost;
            }
        }

        // We use the next level because we need the blueprint that we got to upgrade our equipment to get setup to the next level already
        int equipmentNextTierLevel = Mathf.Min(currentEquipmentData.Level + 1, GetEquipmentMaximumLevelByEquipmentSlotTypeForKnight(aSlotType, aKnightType));
        // The second pass counts blueprint costs for levels 1 to Level + 1. Example: blueprint
        // costs of 4 at index 1 and 6 at index 3 make a total of 10. At level 1, index 1 is
        // counted and, being the next level, sets requireACollectedBlueprint. At level 2 only the
        // 4 counts, leaving 6.
        for (int levelIndex = 0; levelIndex < equipmentNextTierLevel; ++levelIndex)
        {
            equipmentLevelData = equipmentProgresssionTable.Table[levelIndex];
            if (equipmentLevelData.Currency == EItemType.Blueprint)
            {
                totalCollectedBlueprint += equipmentLevelData.Cost;

                if( levelIndex == currentEquipmentData.Level)
                {
                    requireACollectedBlueprint = true;
                }
            }
        }

        // The next level's blueprints count as collected only once its upgrade is running or
        // ready; otherwise they are taken back out. equipmentLevelData still holds the last entry
        // read, Table[Level], which is the entry that set the flag. So an idle level 1 gives 10 -
        // 0 = 10, and gives 6 while its upgrade runs.
        if (requireACollectedBlueprint
            && !IsEquipmentAtMaxLevel(aKnightType, aSlotType)
            && !currentEquipmentData.IsUpgradeReadyToCollect
            && !currentEquipmentData.UpgradeTimer.Ongoing)
        {
            totalCollectedBlueprint -= equipmentLevelData.Cost;
        }

        return totalBlurprintNecessary - totalCollectedBlueprint;
    }
}

/// <summary>
/// Holds one knight's four slot tables as resource references. Init must run before
/// ProgressionTableByEquipmentSlot is read. It resolves each reference's target with an as cast, so
/// a target of another type leaves a null entry for that slot.
/// </summary>
[System.Serializable]
public class KnightEquipmentProgressionTables
{
    public RData m_ArmorProgressionTable;
    public RData m_HelmetProgressionTable;
    public RData m_ShoulderPadsProgressionTable;
    public RData m_WeaponProgressionTable;

    public Dictionary<EBlueprintEquipmentSlotType, EquipmentProgressionTable> ProgressionTableByEquipmentSlot;

    public void Init()
    {
        ProgressionTableByEquipmentSlot = new Dictionary<EBlueprintEquipmentSlotType, EquipmentProgressionTable>(4);
        ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.Armor] = m_ArmorProgressionTable.target as EquipmentProgressionTable;
        ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.Helmet] = m_HelmetProgressionTable.target as EquipmentProgressionTable;
        ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.ShoulderPads] = m_ShoulderPadsProgressionTable.target as EquipmentProgressionTable;
        ProgressionTableByEquipmentSlot[EBlueprintEquipmentSlotType.Weapon] = m_WeaponProgressionTable.target as EquipmentProgressionTable;
    }
}
