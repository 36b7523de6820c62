using TMPro;
using UnityEngine;

/// <summary>
/// KnightEquipmentSlotProgressionView.cs
/// Description: This class is responsible for updating the top tier progression display of each slot shown on the knight 
///              equipment menu.
/// </summary>
public class KnightEquipmentSlotProgressionView : MonoBehaviour
{
    public KnightEquipmentCurrentTierProgressionView CurrentTierProgression;
    public ParticleSystem UpgradeEffect;

    public TextMeshProUGUI ItemLevelLabel;
    public GameObject ItemLevelUpgradeFX;

    /// <summary>
    /// Updates the slot display.
    /// </summary>
    /// <param name="aProgressionData">A progression data.</param>
    /// <param name="aQuietImmediateUpdate">If set to <c>true</c> quiet immediate update.</param>
    public void UpdateDisplay(KnightEquipmentProgressionData aProgressionData, bool aQuietImmediateUpdate)
    {
        // Item level use to be a merge of level and tier
        string newLevelText = (aProgressionData.UnlockedTier + 1).ToString();
        // The level effect is shown only when the displayed level changes on a non-quiet update.
        // The comparison must happen before the label is overwritten below.
        if (ItemLevelUpgradeFX != null)
        {
            if (newLevelText != ItemLevelLabel.text && !aQuietImmediateUpdate)
            {
                ItemLevelUpgradeFX.SetActive(true);
            }
            else
            {
                ItemLevelUpgradeFX.SetActive(false);
            }
        }
        // Tier is zero-based; an UnlockedTier of 0 displays "1".
        ItemLevelLabel.text = (aProgressionData.UnlockedTier + 1).ToString();

        CurrentTierProgression.UpdateProgressionDisplay(aProgressionData, aQuietImmediateUpdate);
    }

    /// <summary>
    /// Plays the upgrade effect.
    /// </summary>
    public void PlayUpgradeEffect()
    {
        if (UpgradeEffect != null)
        {
            // Stopping first restarts the effect from the beginning even if it is still playing.
            UpgradeEffect.Stop();
            UpgradeEffect.Play();
        }
    }
}
