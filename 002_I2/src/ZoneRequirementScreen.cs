/*
 * Shows what a world-map zone needs to be unlocked, a team level and a set of knights, and enables
 * the unlock button only when ZoneRequirementData.AreRequirementsFulfilled reports them all met.
 * InitInfos takes the requirement data and the spawn to activate, resets the lock icons, fills the
 * level and knight rows and then hooks the back button. Leaving by back or being destroyed unhooks
 * that handler. Unlocking hides the screen, activates the spawn and refreshes the world zones.
 */
using UnityEngine;


using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine.UI;
using TMPro;

public class ZoneRequirementScreen : UIScreen
{
    #region MemberVariables

    public TextMeshProUGUI ZoneNameText;
    public TextMeshProUGUI LevelText;
    public GameObject LevelCheckbox;

    public List<KnightRequirementBox> KnightBox;

    public List<ImageIgloo> m_KnightPictures;
    public List<ImageIgloo> m_FamilyPictures;
    public List<ImageIgloo> m_PixelPictures;

    public float m_KnightOpacityFactor = 0.5f;
    public float m_PixelOpacityFactor;

    public ButtonIgloo UnlockButton;
    public GameObject m_LockIcon;
    public GameObject m_UnlockedIcon;
    public ImageIgloo m_ZoneImage;

    public LocalizationID LevelLocalization;

    private ZoneRequirementData ZoneRequirement;

    private ZoneRequirementSpawn ZoneRequirementSpawn;

    #endregion

    #region ScreenManagementAPI

    public override void InitInfos(object a_Infos)
    {
        object[] infos = (object[])a_Infos;
        ZoneRequirement = infos[0] as ZoneRequirementData;
        ZoneRequirementSpawn = infos[1] as ZoneRequirementSpawn;

        m_LockIcon.SetActive(true);
        m_UnlockedIcon.SetActive(false);

        ZoneNameText.text = ZoneRequirement.m_NameLocID.Text;

        UpdateRequirementInfo();

        base.InitInfos(a_Infos);

        // Removing before adding keeps a single subscription if InitInfos runs again on the same
        // screen; removing a handler that is not subscribed does nothing.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
    }

    public void OnClickBack()
    {
        // Unhooked here so the hidden screen stops reacting to later back presses, then controls
        // on m_Fortrex are enabled again.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    protected override void OnDestroy()
    {
        // Unhooked again on destroy so the InputManager singleton holds no handler pointing at a
        // destroyed screen.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        base.OnDestroy();
    }

    #endregion

    #region Callback
    public void OnClickUnlock()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        ZoneRequirementSpawn.Activate();

        if (MonoSingleton<WorldMapManager>.Instance != null)
        {
            MonoSingleton<WorldMapManager>.Instance.UpdateWorldZones();
        }
    }

    #endregion

    #region CheckRequirement
    void UpdateRequirementInfo()
    {
        UpdateLevelRequirement();
        UpdateKnightRequirement();

        // The checkmarks drawn above are display only; the button and both lock icons follow this
        // single check.
        bool allRequirementsFulfilled = ZoneRequirementData.AreRequirementsFulfilled(ZoneRequirement);

        UnlockButton.interactable = allRequirementsFulfilled;
        m_LockIcon.SetActive(!allRequirementsFulfilled);
        m_UnlockedIcon.SetActive(allRequirementsFulfilled);
    }

    private void UpdateLevelRequirement()
    {
        LevelText.text = LevelLocalization.Text + " " + ZoneRequirement.LevelRequired;

        // TeamLevel + 1 > LevelRequired equals TeamLevel >= LevelRequired: with 5 required, team
        // level 4 gives 5 > 5, false, while 5 gives 6 > 5 and shows the checkbox.
        if (MonoSingleton<ProgressionManager>.Instance.TeamLevel + 1 > ZoneRequirement.LevelRequired)
        {
            LevelCheckbox.SetActive(true);
        }
        // Any zone other than the three listed falls back to the Knightonia image.
        switch (ZoneRequirement.Zone)
        {
            case EZone.Knightonia:
                m_ZoneImage.ChangeSprite("UiZoneKnightonia_Ui");
                break;
            case EZone.Wasteland:
                m_ZoneImage.ChangeSprite("UiZoneWasteland_Ui");
                break;
            case EZone.Aurumville:
                m_ZoneImage.ChangeSprite("UiZoneAurumville_Ui");
                break;
            default:
                m_ZoneImage.ChangeSprite("UiZoneKnightonia_Ui");
                break;
        }
    }

    void UpdateKnightRequirement()
    {
        // knightBoxIndex walks in step with KnightBox and indexes the three picture lists, which
        // therefore need at least as many entries as there are boxes.
        int knightBoxIndex = 0;
        foreach (KnightRequirementBox knightBox in KnightBox)
        {
            // Boxes for knights this zone does not require get neither a checkmark nor fading,
            // only their name.
            if (ZoneRequirement.KnightRequired.IndexOf(knightBox.KnightType) != -1)
            {
                if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(knightBox.KnightType))
                    knightBox.Checkbox.SetActive(true);
                else
                {
                    // Locked required knights are tinted white at the opacity factors' alpha with
                    // a zero duration, so the fade shows at once.
                    m_KnightPictures[knightBoxIndex].CrossFadeColor(new Color(1, 1, 1, m_KnightOpacityFactor), 0.0f, false, true);
                    m_FamilyPictures[knightBoxIndex].CrossFadeColor(new Color(1, 1, 1, m_KnightOpacityFactor), 0.0f, false, true);
                    m_PixelPictures[knightBoxIndex].CrossFadeColor(new Color(1, 1, 1, m_PixelOpacityFactor), 0.0f, false, true);
                }
            }

            knightBox.m_KnightName.text = EKnightMap.GetKnightData(knightBox.KnightType).LocalizedFirstName;
            ++knightBoxIndex;
        }
    }
    #endregion

}
