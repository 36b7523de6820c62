/*
 * Fills a knight's name and its stat rows from equipment progression. UpdateAllDisplayData first
 * resets every row without slot data, then applies each equipment slot in turn.
 * UpdateStatDisplayData clears all next-level previews, then updates the rows whose modifier type
 * matches the slot's first or second stat. ShowLevelUpAnim plays the highlight effect on those
 * same rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
using TMPro;

public class KnightEquipmentDescriptionView : MonoBehaviour
{
    public TextMeshProUGUI KnightNameLabel;
    public List<KnightEquipmentStatView> StatList;

    public void UpdateAllDisplayData(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgression aProgression)
    {
        KnightData knight = EKnightMap.GetKnightData(aKnightType);

        KnightNameLabel.text = knight.LocalizedFirstName + " " + knight.LocalizedLastName;

        foreach (KnightEquipmentStatView stat in StatList)
        {
            stat.UpdateDisplay(aknightStats, null, false);
        }

        foreach (KnightEquipmentProgressionData progressData in aProgression.ProgressionByEquipmentSlot)
        {
            UpdateStatDisplayData(aKnightType, aknightStats, progressData);
        }
    }

    public void UpdateStatDisplayData(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgressionData aSlotProgressionData, bool aShowNextLevelData = false)
    {
        foreach (KnightEquipmentStatView stat in StatList)
        {
            stat.ClearNextLevelDisplay();
        }

        foreach (KnightEquipmentStatView stat in StatList)
        {
            stat.SetKnightType(aKnightType);
            // A row gets true when it matches the slot's first stat and false when it matches the
            // second. A row matching both is updated twice, with the second call last.
            if (stat.StatModifierType == aSlotProgressionData.FirstStatModifierType)
            {
                stat.UpdateDisplay(aknightStats, aSlotProgressionData, true, aShowNextLevelData);
            }

            if (stat.StatModifierType == aSlotProgressionData.SecondStatModifierType)
            {
                stat.UpdateDisplay(aknightStats, aSlotProgressionData, false, aShowNextLevelData);
            }
        }
    }

    public void ShowLevelUpAnim(EKnightType aKnightType, CharacterStats aknightStats, KnightEquipmentProgressionData aSlotProgressionData)
    {
        foreach (KnightEquipmentStatView stat in StatList)
        {
            if (stat.StatModifierType == aSlotProgressionData.FirstStatModifierType)
            {
                stat.PlaySelectedEffect();
            }

            // A row that matches both stat types plays the effect twice.
            if (stat.StatModifierType == aSlotProgressionData.SecondStatModifierType)
            {
                stat.PlaySelectedEffect();
            }
        }
    }
}
