/*
 * Popup showing a localized title with a caller-supplied reward name, memory-bit amount and
 * optional description, and running the OnDialogDone callback when closed.
 */
using System;
using UnityEngine;
using FrimaEngine;

public class RewardScreen : UIScreen
{
    private const string REWARD_TITLE_TXT_ID = "Reward/Reward";

    public TMPro.TextMeshProUGUI m_ScreenTitleLabel;
    public TMPro.TextMeshProUGUI m_RewardTitleLabel;
    public TMPro.TextMeshProUGUI m_MemoryBitGainedLabel;
    public TMPro.TextMeshProUGUI m_RewardDescriptionLabel;

    public Animator m_AnimatorToEnable;

    public System.Action OnDialogDone;

    /// <summary>
    /// Labels start blank so nothing stale shows if InitInfos passes no data.
    /// </summary>
    void Awake()
    {
        m_ScreenTitleLabel.text = I2.Loc.LocalizationManager.GetTermTranslation(REWARD_TITLE_TXT_ID);
        m_MemoryBitGainedLabel.text = String.Empty;
        m_RewardDescriptionLabel.text = String.Empty;
        m_RewardTitleLabel.text = String.Empty;
    }

    void Start() {
        m_AnimatorToEnable.enabled = true;
    }

    /// <summary>
    /// Reads index 0 as the title string and index 1 as the amount. Index 3 is read as the
    /// description only when the array has more than three entries, and index 2 is not read here.
    /// </summary>
    public override void InitInfos(object a_Infos)
    {
        object[] objs = (object[])a_Infos;

        if (objs != null)
        {
            m_RewardTitleLabel.text = (string)objs[0];
            m_MemoryBitGainedLabel.text = objs[1].ToString();

            if (objs.Length > 3)
            {
                m_RewardDescriptionLabel.text = objs[3].ToString();
            }
        }

        base.InitInfos(a_Infos);
    }
    public void SetTitle(string aTitle)
    {
        m_ScreenTitleLabel.text = aTitle;
    }
    /// <summary>
    /// The callback runs before the popup is hidden.
    /// </summary>
    public void OnCloseButtonClicked()
    {
        if (OnDialogDone != null) {
            OnDialogDone();
        }

        UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.RewardPopup);
    }
}
