/*
 * Shows one knight stat as a rounded number and, optionally, the gain the selected equipment slot
 * would give at its next level. With slot data, the current value is the knight's base stat plus
 * the total equipment bonus for the knight stored by SetKnightType. The gain is the slot's
 * next-level bonus minus its current bonus, for the slot's first or second stat. Without slot
 * data, only the base stat named by StatModifierType is shown. SetKnightType has to be called
 * before UpdateDisplay gets slot data, because the equipment bonus lookup reads the stored knight
 * type.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// KnightEquipmentStatView.cs
/// Description: This class is responsible for updating the stat display on the knight equipment menu.
/// </summary>
public class KnightEquipmentStatView : MonoBehaviour
{
    public TextMeshProUGUI CurrentStatBar;
    public TextMeshProUGUI NextLevelStatBar;
    public ParticleSystem StatIconEffect;
    public EEquipmentStatModifierCategory StatModifierCategory;
    public EStatModifierType StatModifierType;
    /// <summary>
    /// Zero means the value is rounded as is; any other value scales it before rounding. For
    /// example, a critical chance of 0.15 with a multiplier of 100 displays as 15.
    /// </summary>
    public int m_CustomDisplayMultiplier;

    private EKnightType mKnightType;

    /// <summary>
    /// Clears all display.
    /// </summary>
    public void ClearNextLevelDisplay()
    {
        NextLevelStatBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the type of the knight.
    /// </summary>
    /// <param name="aKnightType">A knight type.</param>
    public void SetKnightType(EKnightType aKnightType)
    {
        mKnightType = aKnightType;
    }

    public EKnightType KnightType
    {
        get
        {
            return mKnightType;
        }
    }

    /// <summary>
    /// Updates the display.
    /// </summary>
    /// <param name="aKnightStats">A knight stats.</param>
    /// <param name="aSlotProgressionData">A slot progression data.</param>
    /// <param name="aIsFirstStat">If set to <c>true</c> is first stat.</param>
    /// <param name="aShowNextLevelData">If set to <c>true</c> show next level data.</param>
    public void UpdateDisplay(CharacterStats aKnightStats,
                              KnightEquipmentProgressionData aSlotProgressionData,
                              bool aIsFirstStat,
                              bool aShowNextLevelData = false)
    {
        float currentStatVal = 0f;
        float nextLevelStatVal = 0f;

        if (aSlotProgressionData != null)
        {
            // In this branch the slot's own modifier types decide which stat is read, and the
            // serialized StatModifierType is ignored.
            EStatModifierType modifierType = aIsFirstStat ? aSlotProgressionData.FirstStatModifierType : aSlotProgressionData.SecondStatModifierType;
            float knightModifier = GetKnightStatsValueByStatModifierType(aKnightStats, modifierType);
            float currentEquipmentModifier = GetCurrentEquipmentStatBonus(modifierType);

            float currentEquipmentStatVal = aIsFirstStat ? aSlotProgressionData.FirstStatBonus : aSlotProgressionData.SecondStatBonus;
            float nextLevelEquipmentStatVal = aIsFirstStat ? aSlotProgressionData.NextLevelFirstStatBonus : aSlotProgressionData.NextLevelSecondStatBonus;

            // Only the slot's increase is shown. For example, a current bonus of 12 and a
            // next-level bonus of 15 display as "+3".
            nextLevelStatVal = nextLevelEquipmentStatVal - currentEquipmentStatVal;
            currentStatVal = knightModifier + currentEquipmentModifier;
        }
        else
        {
            // The next-level value stays 0 here, so asking to show next-level data without slot
            // data displays "+0".
            currentStatVal = GetKnightStatsValueByStatModifierType(aKnightStats, StatModifierType);
        }

        CurrentStatBar.text = FormatStat(currentStatVal);

        if (aShowNextLevelData)
        {
            NextLevelStatBar.text = "+" + FormatStat(nextLevelStatVal);
            NextLevelStatBar.gameObject.SetActive(true);
        }
        else
        {
            NextLevelStatBar.gameObject.SetActive(false);
        }

        // When next-level data is shown, the icon effect is replayed. Otherwise
        // ClearNextLevelDisplay hides the bar, which the previous branch has already hidden.
        if (aShowNextLevelData)
        {
            PlaySelectedEffect();
        }
        else
        {
            ClearNextLevelDisplay();
        }
    }

    private string FormatStat(float aStat)
    {
        if (m_CustomDisplayMultiplier != 0)
        {
            // Mathf.RoundToInt sends exact halves to the even integer, so 2.5 displays as 2 and
            // 3.5 as 4.
            return Mathf.RoundToInt(aStat * m_CustomDisplayMultiplier).ToString();
        }
        return Mathf.RoundToInt(aStat).ToString();
    }

    private float GetKnightStatsValueByStatModifierType(CharacterStats aKnightStats, EStatModifierType aStatModifierType)
    {
        float result = 0;
        switch (aStatModifierType)
        {
            case EStatModifierType.Attack:
                result = aKnightStats.AttackPower;
                break;
            case EStatModifierType.CriticalChance:
                result = aKnightStats.CriticalChance;
                break;
            case EStatModifierType.Defense:
                result = aKnightStats.Defense;
                break;
            case EStatModifierType.HitPoint:
                result = aKnightStats.MaxHP;
                break;
            case EStatModifierType.Speed:
                result = aKnightStats.Speed;
                break;
            // Any stat type not listed here contributes 0.
            default:
                break;
        }

        return result;
    }

    private float GetCurrentEquipmentStatBonus(EStatModifierType aStatType)
    {
        float bonusResult = 0f;
        KnightEquipmentProgressionManager equipmentProgressionManager = ProgressionManager.Instance.EquipmentProgression;
        // Speed has no case in this switch, so its equipment bonus is always 0, and a speed stat
        // shows only the knight's base value.
        switch (aStatType)
        {
            case EStatModifierType.Attack:
                bonusResult = equipmentProgressionManager.GetEquipmentAttackPowerBonus(mKnightType);
                break;
            case EStatModifierType.CriticalChance:
                bonusResult = equipmentProgressionManager.GetEquipmentCritChanceBonus(mKnightType);
                break;
            case EStatModifierType.Defense:
                bonusResult = equipmentProgressionManager.GetEquipmentDefenseBonus(mKnightType);
                break;
            case EStatModifierType.HitPoint:
                bonusResult = equipmentProgressionManager.GetEquipmentHitPointBonus(mKnightType);
                break;
        }
        return bonusResult;
    }

    /// <summary>
    /// Plays the step selected effect.
    /// </summary>
    public void PlaySelectedEffect()
    {
        if (StatIconEffect != null)
        {
            // Calling Stop before Play restarts the effect from the beginning even if it is still
            // playing from an earlier selection.
            StatIconEffect.Stop();
            StatIconEffect.Play();
        }
    }
}
