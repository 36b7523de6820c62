using UnityEngine;
using System;
using FrimaEngine;

[System.Serializable]
public class KnightEquipmentProgressionData
{
    /// <summary>
    /// A slot starts at level 1.
    /// </summary>
    private const int UNLOCKED_EQUIPMENT_SLOT_LEVEL = 1;

    #region MEMBERS


    public int Level = UNLOCKED_EQUIPMENT_SLOT_LEVEL;
    public float FirstStatBonus = default(float);
    public float SecondStatBonus = default(float);
    public EEquipmentStatModifierCategory StatModifierCategory = default(EEquipmentStatModifierCategory);
    public EStatModifierType FirstStatModifierType = default(EStatModifierType);
    public EStatModifierType SecondStatModifierType = default(EStatModifierType);
    public float NextLevelFirstStatBonus = default(float);
    public float NextLevelSecondStatBonus = default(float);
    public EItemType NextLevelCurrencyType = default(EItemType);
    public int MaxLevel = default(int);
    public int BlueprintCount = 2; // Number of BluePrint required for upgrades

    public int UnlockedTier = default(int);                                     // Number of bonuses unlocked
    public int CurrentTierMinLevel = default(int);                              // The min level we currently are on this tier
    public int CurrentTierMaxLevel = default(int);                              // The max level we currently are on this tier
    public int UpgradeCost = default(int);                                      // Gold cost for current upgrade
    public float FirstStatMaxBonus = default(float);                            // The max bonus for the first stat on the current tier
    public float SecondStatMaxBonus = default(float);                           // The max bonus for the second stat on the current tier
    /// <summary>
    /// Cleared by EndUpgrade at every level-up.
    /// </summary>
    public bool BlueprintCostPaidForNextTier = default(bool);
    public PersistentTimer UpgradeTimer = new PersistentTimer("UnnamedTimer");  // How much time it takes to upgrade an equipment
    public bool IsUpgradeReadyToCollect = default(bool);                        // As we only upgrade one level at the time, just setting it to true is enough to communicate to UI.

    #endregion


    /// <summary>
    /// Resets the progression.
    /// </summary>
    public void ResetProgression()
    {
        // Restores the field initializer values. The stat modifier types, category and currency
        // are kept.
        this.Level = UNLOCKED_EQUIPMENT_SLOT_LEVEL;
        this.FirstStatBonus = default(float);
        this.SecondStatBonus = default(float);
        this.FirstStatMaxBonus = default(float);
        this.SecondStatMaxBonus = default(float);
        this.NextLevelFirstStatBonus = default(float);
        this.NextLevelSecondStatBonus = default(float);
        this.MaxLevel = default(int);
        this.UnlockedTier = default(int);
        this.CurrentTierMinLevel = default(int);
        this.CurrentTierMaxLevel = default(int);
        this.UpgradeCost = default(int);
        this.BlueprintCount = 2;
        this.FirstStatMaxBonus = default(float);
        this.SecondStatMaxBonus = default(float);
        this.BlueprintCostPaidForNextTier = default(bool);

        this.UpgradeTimer.Reset();
        this.IsUpgradeReadyToCollect = false;
    }


    public void UpdateMaxStatsValue(float aFirstMaxStatBonusValue, float aSecondMaxStatBonusValue)
    {
        this.FirstStatMaxBonus = aFirstMaxStatBonusValue;
        this.SecondStatMaxBonus = aSecondMaxStatBonusValue;
    }


    public void UpdateNextLevelStatsBonus(float aNextLevelFirstStatBonus, float aNextLevelSecondStatBonus)
    {
        this.NextLevelFirstStatBonus = aNextLevelFirstStatBonus;
        this.NextLevelSecondStatBonus = aNextLevelSecondStatBonus;
    }


    public void SetFirstStatModifierType(EEquipmentStatModifierCategory aCategory, EStatModifierType aType)
    {
        this.StatModifierCategory = aCategory;
        this.FirstStatModifierType = aType;
    }


    public void SetSecondStatModifierType(EEquipmentStatModifierCategory aCategory, EStatModifierType aType)
    {
        this.StatModifierCategory = aCategory;
        this.SecondStatModifierType = aType;
    }


    /// <summary>
    /// Updates the next level data.
    /// </summary>
    /// <param name="aNextLevelData">A next level data.</param>
    /// <param name="aMaxLevel">A max level.</param>
    public void UpdateNextLevelData(ItemProgressionEntry aNextLevelData, int aMaxLevel)
    {
        // The current bonuses take the previous next-level values before the entry overwrites
        // them. Next 5 becomes current 5, and an entry of 8 becomes the new next. Call once per
        // level.
        this.FirstStatBonus = this.NextLevelFirstStatBonus;
        this.SecondStatBonus = this.NextLevelSecondStatBonus;
        this.NextLevelCurrencyType = aNextLevelData.Currency;

        // The cheat flag makes every upgrade instant. Needs an InventoryManager instance.
        if (FrimaEngine.MonoSingleton<InventoryManager>.Instance.m_CheatUpgradeFast)
        {
            this.UpgradeTimer.Duration = TimeSpan.FromSeconds(0);
        }
        else
        {
            this.UpgradeTimer.Duration = TimeSpan.FromSeconds(aNextLevelData.UpgradeDuration);
        }

        this.UpgradeCost = aNextLevelData.Cost;
        this.NextLevelFirstStatBonus = aNextLevelData.FirstBonus;
        this.NextLevelSecondStatBonus = aNextLevelData.SecondBonus;
        this.MaxLevel = aMaxLevel;
    }


    /// <summary>
    /// Completes the upgrade.
    /// </summary>
    public void CompleteUpgrade()
    {
        this.UpgradeTimer.Reset();

        // Only blueprint-currency upgrades wait for collection; for the others the flag is left as
        // it is.
        if(NextLevelCurrencyType == EItemType.Blueprint) 
        {
            IsUpgradeReadyToCollect = true;
        }
    }


    /// <summary>
    /// Ends the upgrade.
    /// </summary>
    public void EndUpgrade()
    {
        if(NextLevelCurrencyType == EItemType.Blueprint) 
        {
            // A tier is unlocked only by a blueprint-currency level.
            IncrementUnlockedTier();
        }

        this.IsUpgradeReadyToCollect = false;
        this.BlueprintCostPaidForNextTier = false;
        this.Level++;
    }


    /// <summary>
    /// Increment the amount of bonus unlocked
    /// </summary>
    public void IncrementUnlockedTier() 
    {
        ++UnlockedTier;
    }


    /// <summary>
    /// Determines whether this instance has reach maximum level.
    /// </summary>
    /// <returns><c>true</c> if this instance has reach maximum level; otherwise, <c>false</c>.</returns>
    public bool HasReachMaximumLevel()
    {
        // Exact equality: a level past MaxLevel returns false, and after a reset MaxLevel is 0.
        return this.Level == this.MaxLevel;
    }


    /// <summary>
    /// Get StatBonus by StatModifierType
    /// </summary>
    /// <returns>The Unit Modifier StatBonus</returns>
    /// <param name="aStatModifierType">EStatModifierType.</param>
    public float GetStatBonusByStatModifierType(EStatModifierType aStatModifierType)
    {
        float returnValue = 0;

        // The first type is checked first, so if both types are equal only the first bonus is
        // returned. Unmatched types give 0.
        if (aStatModifierType == FirstStatModifierType)
        {
            returnValue = this.FirstStatBonus;
        }
        else if (aStatModifierType == SecondStatModifierType)
        {
            returnValue = this.SecondStatBonus;
        }

        return returnValue;
    }


    public void SetupAfterLoadedSaveGame(int aCurrentLevel, ItemProgressionEntry aCurrentLevelProgression, ItemProgressionEntry aNextLevelProgression = null)
    {
        // Without a next-level entry, the current entry supplies cost, currency and duration, and
        // the next bonuses equal the current ones.
        ItemProgressionEntry upgradeProgression = aNextLevelProgression ?? aCurrentLevelProgression;

        FirstStatBonus = aCurrentLevelProgression.FirstBonus;
        SecondStatBonus = aCurrentLevelProgression.SecondBonus;
        NextLevelFirstStatBonus = aNextLevelProgression != null ? aNextLevelProgression.FirstBonus : aCurrentLevelProgression.FirstBonus;
        NextLevelSecondStatBonus = aNextLevelProgression != null ? aNextLevelProgression.SecondBonus : aCurrentLevelProgression.SecondBonus;
        UpgradeCost = upgradeProgression.Cost;
        NextLevelCurrencyType = upgradeProgression.Currency;

        // Resolve Progression UpgradeTimer
        if (FrimaEngine.MonoSingleton<InventoryManager>.Instance.m_CheatUpgradeFast)
        {
            UpgradeTimer.Duration = TimeSpan.FromSeconds(0);
        }
        else
        {
            UpgradeTimer.Duration = TimeSpan.FromSeconds(upgradeProgression.UpgradeDuration);
            
            // An upgrade whose timer ran out while the game was closed completes on load. This is
            // skipped under the cheat.
            if (UpgradeTimer.Ongoing && UpgradeTimer.Progress >= 1.0f)
            {
                CompleteUpgrade();
            }
        }
    }
}
