/*
 * Graphics quality drop-down. It marks the current level from QualityManagerNex, opens and closes
 * the choice list, applies a picked level, and can launch automatic calibration. All parallel
 * lists are indexed by the EQualitySettings integer value, so entry i of the check boxes, images,
 * labels and buttons must describe the same level. InitializeDropDown should run before use to
 * mark the current level and fill the localized texts.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using FrimaEngine;
using System.Collections.Generic;

public class QualityDropDown : MonoBehaviour
{
    private const string I2_TITLE_KEY = "Option/GraphicQuality";

    public ButtonIgloo m_DropDownButton;
    public List<ButtonIgloo> m_DropDownListButtonChoices;

    public List<ImageIgloo> m_DropDownListImageChoices;

    public List<GameObject> m_DropDownListChoicesCheckBox;
    public List<GameObject> m_DropDownListLabelChoices;

    public GameObject m_IconArrow;
    public GameObject m_IconArrowDown;

    public TextMeshProUGUI m_FastSelectedText;
    public TextMeshProUGUI m_LowSelectedText;
    public TextMeshProUGUI m_MediumSelectedText;
    public TextMeshProUGUI m_HighSelectedText;

    public TextMeshProUGUI m_TitleText;
    public TextMeshProUGUI m_FastText;
    public TextMeshProUGUI m_LowText;
    public TextMeshProUGUI m_MediumText;
    public TextMeshProUGUI m_HighText;


    /// <summary>
    /// Alpha applied to the children of every choice image when the list closes. The inactive value
    /// dims all of them while the list is open, and also dims a newly picked choice.
    /// </summary>
    private float DROPDOWN_ACTIVE_OPACITY = 1.0f;

    private float DROPDOWN_INACTIVE_OPACITY = 0.4f;

    public void InitializeDropDown()
    {
        InitializeDropDownVisual();
        LocalizeString();
    }
    /// <summary>
    /// Shows the image and the check mark (the check box's first child) only for the index equal to
    /// the current quality. The loop runs over the check box count, so the image list must be at
    /// least that long.
    /// </summary>
    private void InitializeDropDownVisual()
    {
        for (int i = 0; i < m_DropDownListChoicesCheckBox.Count; i++)
        {
            bool isVisible = i == (int)MonoSingleton<QualityManagerNex>.Instance.GetQuality();
            m_DropDownListImageChoices[i].gameObject.SetActive(isVisible);
            m_DropDownListChoicesCheckBox[i].transform.GetChild(0).gameObject.SetActive(isVisible);
        }
    }

    /// <summary>
    /// The selected-state texts and the list texts receive the same localized level names.
    /// </summary>
    private void LocalizeString()
    {
        m_TitleText.text = LocalizationManager.GetTermTranslation(I2_TITLE_KEY, false);
        m_FastSelectedText.text = MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.Fastest);
        m_LowSelectedText.text = MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.Low);
        m_MediumSelectedText.text = MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.Mid);
        m_HighSelectedText.text = MonoSingleton<QualityManagerNex>.Instance.GetQualityLocalizedSettingName(EQualitySettings.High);
        m_FastText.text = m_FastSelectedText.text;
        m_LowText.text = m_LowSelectedText.text;
        m_MediumText.text = m_MediumSelectedText.text;
        m_HighText.text = m_HighSelectedText.text;
    }

    /// <summary>
    /// A visible up arrow means the list is closed. Pressing then opens it by showing every choice
    /// button and dimming the choice images. Otherwise the list closes and full opacity is
    /// restored.
    /// </summary>
    public void OnDropDownPressed()
    {
        if (m_IconArrow.activeInHierarchy)
        {
            m_IconArrowDown.SetActive(true);
            m_IconArrow.SetActive(false);

            for (int i = 0; i < m_DropDownListButtonChoices.Count; i++)
            {
                m_DropDownListButtonChoices[i].gameObject.SetActive(true);
                ChangeAlphaOfChildCanvasRenderer(m_DropDownListImageChoices[i].transform, DROPDOWN_INACTIVE_OPACITY);
            }

        }
        else
        {
            m_IconArrowDown.SetActive(false);
            m_IconArrow.SetActive(true);

            for (int i = 0; i < m_DropDownListButtonChoices.Count; i++)
            {
                m_DropDownListButtonChoices[i].gameObject.SetActive(false);
                ChangeAlphaOfChildCanvasRenderer(m_DropDownListImageChoices[i].transform, DROPDOWN_ACTIVE_OPACITY);
            }
        }
    }

    /// <summary>
    /// aIndex is cast straight to EQualitySettings, so button indices must match the enum values.
    /// Only the picked entry keeps its check mark and label, and the list stays open.
    /// </summary>
    public void OnQualityCategoryPressed(int aIndex)
    {
        for (int i = 0; i < m_DropDownListChoicesCheckBox.Count; i++)
        {
            if (i == aIndex)
            {
                m_DropDownListChoicesCheckBox[i].transform.GetChild(0).gameObject.SetActive(true);
                m_DropDownListLabelChoices[i].SetActive(true);
                ChangeAlphaOfChildCanvasRenderer(m_DropDownListImageChoices[i].transform, DROPDOWN_INACTIVE_OPACITY);
            }
            else
            {
                m_DropDownListChoicesCheckBox[i].transform.GetChild(0).gameObject.SetActive(false);
                m_DropDownListLabelChoices[i].SetActive(false);
            }
        }

        MonoSingleton<QualityManagerNex>.Instance.SetQuality((EQualitySettings)aIndex);
    }

    /// <summary>
    /// Every direct child of aTransform must carry a CanvasRenderer; otherwise GetComponent returns
    /// null and SetAlpha throws.
    /// </summary>
    private void ChangeAlphaOfChildCanvasRenderer(Transform aTransform, float aAlpha)
    {
        for (int i = 0; i < aTransform.childCount; i++)
        {
            aTransform.GetChild(i).GetComponent<CanvasRenderer>().SetAlpha(aAlpha);
        }
    }

    /// <summary>
    /// Passing true makes the manager ask for confirmation in a popup before calibrating.
    /// Completion arrives only after the quality test ends, so subscribing after the start call
    /// still receives it.
    /// </summary>
    public void LaunchAutoDetectQuality()
    {
        MonoSingleton<QualityManagerNex>.Instance.StartQualityQualibration(true);
        MonoSingleton<QualityManagerNex>.Instance.OnCalibrationCompleted += OnAutoCalibrationCompleted;
    }

    /// <summary>
    /// Removes itself first so it runs once per launch, then re-marks whatever level calibration
    /// chose.
    /// </summary>
    private void OnAutoCalibrationCompleted()
    {
        MonoSingleton<QualityManagerNex>.Instance.OnCalibrationCompleted -= OnAutoCalibrationCompleted;
        InitializeDropDownVisual();
    }
}
