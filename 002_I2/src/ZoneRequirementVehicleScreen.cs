/*
 * Shows the requirements of a zone gated by a vehicle: a level, the knight tied to that vehicle,
 * and the vehicle itself, each with a checkmark or a faded picture. Only the first entry of
 * VehicleRequired is used. Its knight type drives the portrait, the family icon, the vehicle
 * picture and name, and the zone image. The unlock button and lock icons follow
 * ZoneRequirementData.AreRequirementsFulfilled. Back-button hooking, closing and unlocking work as
 * on ZoneRequirementScreen.
 */
using UnityEngine;


using TMPro;
using UnityEngine.UI;
using FrimaEngine;

public class ZoneRequirementVehicleScreen : UIScreen
{
    #region MemberVariables

    public TextMeshProUGUI ZoneNameText;
    public TextMeshProUGUI LevelText;
    public TextMeshProUGUI CharacterName;
    public TextMeshProUGUI VehicleName;

    public GameObject CharacterCheckbox;
    public GameObject VehicleCheckbox;

    public ImageIgloo KnightImage;
    public ImageIgloo VehicleImage;

    /// <summary>
    /// Extra vehicle pictures faded at m_PixelOpacityFactor while the vehicle is not built;
    /// m_PixelImageImage receives the same fade for the knight.
    /// </summary>
    public ImageIgloo[] m_PixelVehiculeImage;
    public ImageIgloo[] m_PixelImageImage;

    public ImageIgloo FamilyImage;
    public ImageIgloo m_ZoneImage;

    public float m_VehiculeOpacityFactor = 0.5f;
    public float m_KnightOpacityFactor = 0.5f;
    public float m_PixelOpacityFactor;

    public ButtonIgloo UnlockButton;
    public GameObject LockIcon;
    public GameObject UnlockedIcon;

    private ZoneRequirementData ZoneRequirement;

    private ZoneRequirementSpawn ZoneRequirementSpawn;

    private EKnightType m_KnightType;

    /// <summary>
    /// Each format receives the knight type's enum name, so EKnightType.Lance gives
    /// "UiVehicleLance_Ui", "UiPictLance_Ui" and "UiIconFamilyLance_Ui".
    /// </summary>
    private static string VEHICLE_PORTRAIT_NAME_FORMAT = "UiVehicle{0}_Ui";
    private static string PORTRAIT_NAME_FORMAT = "UiPict{0}_Ui";
    private static string ICONFAMILY_NAME_FORMAT = "UiIconFamily{0}_Ui";

    #endregion

    #region ScreenManagementAPI

    public override void InitInfos(object a_Infos)
    {
        object[] infos = (object[])a_Infos;
        ZoneRequirement = infos[0] as ZoneRequirementData;
        ZoneRequirementSpawn = infos[1] as ZoneRequirementSpawn;

        LockIcon.SetActive(true);
        UnlockedIcon.SetActive(false);

        ZoneNameText.text = ZoneRequirement.m_NameLocID.Text;

        UpdateRequirementInfo();

        base.InitInfos(a_Infos);

        // As on ZoneRequirementScreen, removing before adding keeps a single subscription if
        // InitInfos runs again.
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;
    }

    public void OnClickBack()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
        MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
    }

    protected override void OnDestroy()
    {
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
        // With no required vehicle the method returns before anything is filled, so the lock icon
        // stays on and the unlock button keeps its prior interactable state.
        if (ZoneRequirement.VehicleRequired.Count == 0)
            return;

        // The level step runs before the knight step, and UpdateKnightRequirement always sets
        // CharacterCheckbox on or off, so the knight check decides that checkbox's final state.
        m_KnightType = ZoneRequirement.VehicleRequired[0];
        UpdateLevelRequirement();
        UpdateKnightRequirement();
        UpdateVehicleRequirement();
        UpdateIconFamily();

        bool allRequirementsFulfilled = ZoneRequirementData.AreRequirementsFulfilled(ZoneRequirement);

        UnlockButton.interactable = allRequirementsFulfilled;
        LockIcon.SetActive(!allRequirementsFulfilled);
        UnlockedIcon.SetActive(allRequirementsFulfilled);
    }

    private void UpdateLevelRequirement()
    {
        // The label prefix here is the literal "LVL ". The condition below is TeamLevel >=
        // LevelRequired, as on ZoneRequirementScreen.
        LevelText.text = "LVL " + ZoneRequirement.LevelRequired;

        if (MonoSingleton<ProgressionManager>.Instance.TeamLevel + 1 > ZoneRequirement.LevelRequired)
        {
            CharacterCheckbox.SetActive(true);
        }
        
    }

    void UpdateKnightRequirement()
    {
        string knightIcon = GetPortraitSpriteName(m_KnightType);

        KnightImage.SpriteName = knightIcon;
        KnightImage.Refresh();

        CharacterName.text = EKnightMap.GetKnightData(m_KnightType).LocalizedFirstName;

        // The progression array is indexed by the enum's integer value, so it needs an entry for
        // each knight type. The checkmark needs both an unlocked knight and that knight's own
        // level at or above LevelRequired: with 5 required, level 6 passes and 4 fails.
        int knightLevel = MonoSingleton<ProgressionManager>.Instance.KnightProgression.m_CurrentKnightProgressionByKnightType[(int)m_KnightType].CurrentLevelProgression.Level;
        if (MonoSingleton<ProgressionManager>.Instance.IsKnightTypeUnlocked(m_KnightType) && knightLevel >= ZoneRequirement.LevelRequired)
            CharacterCheckbox.SetActive(true);
        else
        {
            CharacterCheckbox.SetActive(false);
            // The knight portrait, the family icon and every entry of m_PixelImageImage fade
            // together to their opacity factors with zero duration.
            KnightImage.CrossFadeColor(new Color(1, 1, 1, m_KnightOpacityFactor), 0.0f, false, true);
            FamilyImage.CrossFadeColor(new Color(1, 1, 1, m_KnightOpacityFactor), 0.0f, false, true);
            for (int i = 0; i < m_PixelImageImage.Length; ++i)
            {
                m_PixelImageImage[i].CrossFadeColor(new Color(1, 1, 1, m_PixelOpacityFactor), 0.0f, false, true);
  
            }
        }
    }

    private void UpdateVehicleRequirement()
    {
        string vehicleIcon = GetVehicleSpriteName(m_KnightType);

        VehicleImage.SpriteName = vehicleIcon;
        VehicleImage.Refresh();

        VehicleName.text = MonoSingleton<VehiculeManager>.Instance.GetVehiculeDataByKnightType(m_KnightType).m_NameLocID.Text;

        // The zone image follows the vehicle's knight type: Lance shows Aurumville, Clay shows
        // Knightonia, Macy shows Wasteland, and any other type shows Knightonia.
        switch (m_KnightType)
        {
            case EKnightType.Lance:
                m_ZoneImage.ChangeSprite("UiZoneAurumville_Ui");
                break;
            case EKnightType.Clay:
                m_ZoneImage.ChangeSprite("UiZoneKnightonia_Ui");
                break;
            case EKnightType.Macy:
                m_ZoneImage.ChangeSprite("UiZoneWasteland_Ui");
                break;
            default:
                m_ZoneImage.ChangeSprite("UiZoneKnightonia_Ui");
                break;
        }

        // VehicleRequired[0] is the same value stored in m_KnightType by UpdateRequirementInfo.
        if (MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(ZoneRequirement.VehicleRequired[0]))
            VehicleCheckbox.SetActive(true);
        else
        {
            VehicleImage.GetComponent<ImageIgloo>().CrossFadeColor(new Color(1, 1, 1, m_VehiculeOpacityFactor), 0.0f, false, true);
            for (int i = 0; i < m_PixelVehiculeImage.Length;++i)
            {
                m_PixelVehiculeImage[i].CrossFadeColor(new Color(1, 1, 1, m_PixelOpacityFactor), 0f, false, true);
            }
        }
    }

    private void UpdateIconFamily()
    {
        string familyIcon = GetFamilySpriteName(m_KnightType);

        FamilyImage.SpriteName = familyIcon; 
        FamilyImage.Refresh();
    }

    string GetVehicleSpriteName(EKnightType aSpeaker)
    {
        return string.Format(VEHICLE_PORTRAIT_NAME_FORMAT, aSpeaker.ToString());
    }

    string GetPortraitSpriteName(EKnightType aSpeaker)
    {
        return string.Format(PORTRAIT_NAME_FORMAT, aSpeaker.ToString());
    }

    string GetFamilySpriteName(EKnightType aSpeaker)
    {
        return string.Format(ICONFAMILY_NAME_FORMAT, aSpeaker.ToString());
    }

    #endregion
}
