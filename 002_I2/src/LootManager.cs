/*
 * Turns loot events into rewards. Combat drops become pooled memory-bit or poulet objects near a
 * position. Chest, video and end-mission rewards are rolled from the loot data, scaled by team
 * level, and added to the wallet. Initialize must run before any method that reads the loot data
 * fields, because Init leaves them unset. Memory-bit totals go through SpawnMemoryBit, which
 * splits a total into denominations, and wallet grants go through AddMemoryBitsToWalletAndSave,
 * which can also save. Blueprint rewards are drawn by weight from the loot-table entries the
 * player can still use.
 */
using FrimaEngine;
using FrimaTools;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LootManager : MonoSingleton<LootManager>
{
    /// <summary>
    /// Data references that Initialize resolves into the typed loot data fields below.
    /// </summary>
    public RData m_MemoryBitLootRData;
    public RData m_BlueprintLootRData;

    private MemoryBitLootData m_MemoryBitLootData;
    private BlueprintLootData m_BlueprintLootData;

    protected override void Init()
    {
    }

    public void Initialize()
    {
        // Casts with as, so a reference to another data type leaves the field null.
        m_MemoryBitLootData = m_MemoryBitLootRData.target as MemoryBitLootData;
        m_BlueprintLootData = m_BlueprintLootRData.target as BlueprintLootData;
    }

    public void SpawnPoulet(int aAmount, Vector3 aPos)
    {
        // Each iteration takes one poulet object from the FX pool and places it at an arena
        // position found near aPos.
        for (int i = 0; i < aAmount; ++i)
        {
            GameObject lootableObject = MonoSingleton<FXManager>.Instance.GetFromPool(FXToRDataMapper.Value[EFX.POULET], "CombatGeneric");
            lootableObject.GetComponent<LootableObject>().SpawnAt(MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(this.GetComponent<Collider>(), aPos));
        }
    }

    public void SpawnMemoryBit(int aAmount, Vector3 aPos)
    {
        // No memory bits drop in the TryPower level, and a zero total spawns nothing.
        if (MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.TryPower)
        {
            return;
        }

        int lCurrentValue = aAmount;

        if (lCurrentValue == 0)
        {
            return;
        }

        // Reads the denominations through the singleton instance rather than through this object.
        MemoryBitData[] lMemoryBits = MonoSingleton<LootManager>.Instance.m_MemoryBitLootData.m_Memorybits;

        int[] lAmounts = new int[lMemoryBits.Length];

        // Sorts the shared denomination array in place, in reverse of MemoryBitData's own
        // comparison, so the data keeps that order for later calls.
        Array.Sort(lMemoryBits, (i1, i2) => { return (int)i2.CompareTo(i1); });

        // Greedy split: each denomination takes as many whole units as fit in what remains, scaled
        // by its drop percentage and truncated. With values 100 then 10, both at 0.5, and a total
        // of 250: 250/100=2, times 0.5 gives 1, leaving 150. Then 150/10=15, times 0.5 gives 7,
        // leaving 80 that no object carries.
        for (int i = 0; i < lMemoryBits.Length; ++i)
        {
            lAmounts[i] = lCurrentValue / lMemoryBits[i].m_Value;
            lAmounts[i] = (int)(lAmounts[i] * lMemoryBits[i].m_PercentageOfDrop);

            lCurrentValue -= lAmounts[i] * lMemoryBits[i].m_Value;
        }

        // Spawns one pooled memory-bit object per unit, each initialized with its denomination
        // data at aPos.
        for (int i = 0; i < lAmounts.Length; ++i)
        {
            for (int j = 0; j < lAmounts[i]; ++j)
            {
                GameObject lootableObject = MonoSingleton<FXManager>.Instance.GetFromPool(FXToRDataMapper.Value[EFX.MEMORY_BIT], "CombatGeneric");
                lootableObject.GetComponent<MemoryBit>().Init(lMemoryBits[i], aPos);
            }
        }
    }

    public void SpawnEnemyDropedMemoryBits(EnemyData aEnemyData, bool isElite, Vector3 aPos)
    {
        // Elites use the mini-boss rate and range from the loot data, and other enemies use the
        // values in their own EnemyData.
        if (isElite)
        {
            if (UnityEngine.Random.value < m_MemoryBitLootData.m_MiniBossMemoryBitDropRate)
            {
                // Random.Range with ints excludes its upper bound, so +1 makes the max inclusive.
                // The roll is then multiplied by team level: level 3 and a roll of 4 give 12.
                int lMemoryBit = MonoSingleton<ProgressionManager>.Instance.TeamLevel * UnityEngine.Random.Range(m_MemoryBitLootData.m_MiniBossMemoryBitDropMin, m_MemoryBitLootData.m_MiniBossMemoryBitDropMax + 1);
                SpawnMemoryBit(lMemoryBit, aPos);
            }
        }
        // Chance to drop Memory bit will be rolled if the Enemy Data's weight is more than 0
        else if (UnityEngine.Random.value < aEnemyData.m_MemoryBitDropRate)
        {
            int lMemoryBit = MonoSingleton<ProgressionManager>.Instance.TeamLevel * UnityEngine.Random.Range(aEnemyData.MemoryBitDropMin, aEnemyData.MemoryBitDropMax + 1);
            SpawnMemoryBit(lMemoryBit, aPos);
        }
    }

    public void SpawnBattleZoneChestMemoryBits(EBattleType aBattleType, Vector3 aPos)
    {
        // The chest total is team level times the battle type's multiplier, and it is spawned as
        // objects, not added to the wallet here.
        int lMemoryBit = MonoSingleton<ProgressionManager>.Instance.TeamLevel * m_MemoryBitLootData.CombatChestCurrencyMultiplier(aBattleType);
        SpawnMemoryBit(lMemoryBit, aPos);
    }

    public int TouchpointVideoMemoryBits(bool aSave = true)
    {
        // Team level times an inclusive random multiplier, credited straight to the wallet; aSave
        // false skips the save.
        int lMemoryBits = MonoSingleton<ProgressionManager>.Instance.TeamLevel * UnityEngine.Random.Range(m_MemoryBitLootData.m_TouchpointVideoRewardMultiplier.Min, m_MemoryBitLootData.m_TouchpointVideoRewardMultiplier.Max + 1);
        AddMemoryBitsToWalletAndSave(lMemoryBits, EEconomyEventLocation.TouchPointVideo, aSave);
        return lMemoryBits;
    }

    public int EndMissionChestReward(EBattleType aBattleType, bool aSave = true)
    {
        EndMissionReward[] lEndMissionRewards = m_MemoryBitLootData.EndRewardChestData(aBattleType);

        // Repeats full passes over the rewards until one roll succeeds, and in each pass the first
        // entry whose roll passes wins. Earlier entries therefore win more often than their listed
        // ChanceRate. With rates 0.5 and 0.5, the first entry wins about two times in three.
        bool lFoundBitChances = true;
        int lChosenMemoryBitIndex = 0;
        while (lFoundBitChances)
        {
            lChosenMemoryBitIndex = 0;
            // Probably not super accurate if the chance for memory bit to drop is not something nice like 10%, 40%, 50% 
            for (; lChosenMemoryBitIndex < lEndMissionRewards.Length; ++lChosenMemoryBitIndex)
            {
                if (UnityEngine.Random.value < lEndMissionRewards[lChosenMemoryBitIndex].ChanceRate)
                {
                    lFoundBitChances = false;
                    break;
                }
            }
        }

        // The chosen entry's range is made inclusive and scaled by team level, then credited to
        // the wallet.
        int lMemoryBit = MonoSingleton<ProgressionManager>.Instance.TeamLevel * UnityEngine.Random.Range(lEndMissionRewards[lChosenMemoryBitIndex].MemoryBitReward.Min, lEndMissionRewards[lChosenMemoryBitIndex].MemoryBitReward.Max + 1);

        AddMemoryBitsToWalletAndSave(lMemoryBit, EEconomyEventLocation.EndBattleMissionChest, aSave);
        return lMemoryBit;
    }

    public int AddMemoryBitsToWalletAndSave(int aMemoryBits, EEconomyEventLocation aLocation, bool aSave = true)
    {
        // Adds to the wallet tagged with the economy location, and returns the amount unchanged.
        MonoSingleton<InventoryManager>.Instance.Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, aMemoryBits, aLocation);
        if (aSave)
        {
            MonoSingleton<SaveManager>.Instance.SaveGameData();
        }

        return aMemoryBits;
    }

    /// <summary>
    /// Adds to the combat manager's earned count and, when the combat HUD screen is found, to its
    /// on-screen counter. Nothing is added to the wallet here.
    /// </summary>
    public void AddEarnedMemoryBits(int aValue)
    {
        MonoSingleton<CombatManager>.Instance.AddEarnedMemoryBits(aValue);
        CombatHUD lCombatHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen) as CombatHUD;
        if (lCombatHUD != null)
        {
            lCombatHUD.CurrencyCounter.AddLoot(aValue);
        }
    }

    public Blueprint ResultScreenBlueprintReward(LootTable aLootTable, EBattleType aBattleType, float m_OverrideWinChance = 0f, bool aAddBlueprintToInventory = true)
    {
        // A nonzero m_OverrideWinChance replaces the difficulty win chance, and a roll above the
        // chosen chance gives no blueprint.
        float lRandomVal = UnityEngine.Random.value;
        if (m_OverrideWinChance != 0f)
        {
            if (lRandomVal > m_OverrideWinChance)
            {
                return null;
            }
        }
        else if (lRandomVal > m_BlueprintLootData.GetWinChanceByDifficulty(aBattleType))
        {
            return null;
        }

        List<LootTableEntry> lRelevantLootTableEntries = new List<LootTableEntry>();
        int lTotalDropChance = 0;
        // Builds the candidate list and skips empty entries. Equipment needs a stack that is not
        // full, a slot below max level, and no piece already built for that knight and slot.
        // Vehicles need a stack that is not full and a part that is not built. Each candidate's
        // drop chance is added to the total weight.
        for (int i = 0; i < aLootTable.Table.Length; ++i)
        {
            if (RData.IsNullOrEmpty(aLootTable.Table[i].m_LootInfoData))
            {
                continue;
            }

            Blueprint lBlueprint = aLootTable.Table[i].m_LootInfoData.target as Blueprint;
            if (lBlueprint.m_BlueprintType == EBlueprintType.Equipment)
            {
                if (!MonoSingleton<InventoryManager>.Instance.IsBlueprintStackFull(lBlueprint) && IsValidEquipmentRewardBlueprint(lBlueprint))
                {
                    EBlueprintEquipmentSlotType lEquipmentSlotType = (lBlueprint as EquipmentBlueprint).m_SlotType;
                    if (!MonoSingleton<ProgressionManager>.Instance.IsEquipmentBuilt(lBlueprint.m_Knight, lEquipmentSlotType))
                    {
                        lTotalDropChance += aLootTable.Table[i].m_DropChance;
                        lRelevantLootTableEntries.Add(aLootTable.Table[i]);
                    }
                }
            }
            if (lBlueprint.m_BlueprintType == EBlueprintType.Vehicle)
            {
                if (!MonoSingleton<InventoryManager>.Instance.IsBlueprintStackFull(lBlueprint) && IsValidVehicleRewardBlueprint(lBlueprint))
                {
                    lTotalDropChance += aLootTable.Table[i].m_DropChance;
                    lRelevantLootTableEntries.Add(aLootTable.Table[i]);
                }
            }
        }

        // If no entry is usable, there is no reward, even after a winning chance roll.
        if (lRelevantLootTableEntries.Count == 0)
        {
            return null;
        }

        // inclusive
        int lRoll = UnityEngine.Random.Range(0, lTotalDropChance + 1);

        // Walks the cumulative weights until the roll fits. With weights 10 and 30 the roll is 0
        // to 40: 0 to 10 picks the first entry, and 11 to 40 picks the second.
        int lCumulativeDropChance = 0;

        Blueprint lFinalLootContainerReward = null;
        for (int i = 0; i < lRelevantLootTableEntries.Count; ++i)
        {
            lCumulativeDropChance += lRelevantLootTableEntries[i].m_DropChance;

            if (lRoll <= lCumulativeDropChance)
            {
                lFinalLootContainerReward = lRelevantLootTableEntries[i].m_LootInfoData.target as Blueprint;

                // When aAddBlueprintToInventory is false, the pick is returned without being added
                // to the inventory.
                if (aAddBlueprintToInventory)
                {
                    MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(lFinalLootContainerReward, EEconomyEventLocation.EndBattleMissionLootTable);
                }

                return lFinalLootContainerReward;
            }
        }

        // this exception should never happen
        Debug.LogError("The Roll Somehow Failed in LootManager::RollForLootContainer()... giving out a random reward...");
        // The fallback picks a uniform candidate; int Random.Range excludes Count, so every index
        // is valid.
        lFinalLootContainerReward = lRelevantLootTableEntries[UnityEngine.Random.Range(0, lRelevantLootTableEntries.Count)].m_LootInfoData.target as Blueprint;

        if (aAddBlueprintToInventory)
        {
            MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(lFinalLootContainerReward, EEconomyEventLocation.EndBattleMissionLootTable);
        }
        return lFinalLootContainerReward;

    }

    /// <summary>
    /// True only for an EquipmentBlueprint whose knight and slot are not at max level; any other
    /// blueprint type gives false.
    /// </summary>
    public bool IsValidEquipmentRewardBlueprint(Blueprint aBlueprint)
    {
        bool lIsValid = false;

        KnightEquipmentProgressionManager lEquipmentProgManager = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression;
        EKnightType lKnightType = aBlueprint.m_Knight;

        if(aBlueprint is EquipmentBlueprint)
        {
            lIsValid = !lEquipmentProgManager.IsEquipmentAtMaxLevel(lKnightType, ((EquipmentBlueprint)aBlueprint).m_SlotType);
        }

        return lIsValid;
    }

    /// <summary>
    /// True only for a VehicleBlueprint whose part is not yet built for its knight.
    /// </summary>
    public bool IsValidVehicleRewardBlueprint(Blueprint aBlueprint)
    {
        bool lIsValid = false;

        GarageProgressionManager lGarageProgManager = MonoSingleton<ProgressionManager>.Instance.GarageProgression;
        EKnightType lKnightType = aBlueprint.m_Knight;
        
        if (aBlueprint is VehicleBlueprint)
        {
            lIsValid = !lGarageProgManager.IsVehiclePartBuildedForKnight(((VehicleBlueprint)aBlueprint).m_VehiclePartType, lKnightType);
        }

        return lIsValid;
    }
}
