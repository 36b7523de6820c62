/*
 * Builds and resets the panel for one power quest: a reward chest, an icon for each required power
 * placed at fractions of the quest image size, link lines from each icon to the lock, and name and
 * reward texts. InitPowerQuest fills the panel in a fixed order and ends by applying the saved and
 * current quest status; CleanPowerQuest undoes what it created so the screen can reuse the object
 * for another quest. Clicking an icon selects its power, restoring the previous icon and updating
 * the info panel and the power collection screen. Clicking a claimable chest saves completion,
 * pays the reward and swaps in the opened chest after one second.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Constructor for PowerQuest's power icon and children attatchments
/// </summary>
public class PowerQuestUIData : MonoBehaviour
{
    #region Inspector
    public Transform[] m_Anchors;
    public Transform m_RewardAnchor;
    public Image m_QuestImage;
    public GameObject m_Chest;
    public GameObject m_ChestSparkle;
    public GameObject m_ChestFlash;
    public GameObject m_ChestOpened;
    public GameObject m_Lock;
    public GameObject m_LinkShield;
    public TextMeshProUGUI m_QuestName;
    public TextMeshProUGUI m_Loot;
    #endregion
   
    /// <summary>
    /// Position of this quest in the progression's quest and status arrays, used by both the status
    /// check and the chest reward.
    /// </summary>
    private int m_QuestIndex;
    private Vector3 OFFSET_LINK_SHIELD = new Vector3(0.33f, 0.33f, -0.33f);
    /// <summary>
    /// Shields and icons below are created by InitPowerQuest and destroyed by CleanPowerQuest.
    /// </summary>
    private List<GameObject> m_LinkShieldList;
    private List<PowerIcon> m_PowerIconList;
    private EPower m_PowerSelected;
    private GameObject m_PowerIconTemplate;
    private PowerInfoPanel m_PowerInfoPanel;
    /// <summary>
    /// The chest click delegate is kept so CleanPowerQuest removes this same instance; without it
    /// each reuse would add another listener and one click would pay out several times.
    /// </summary>
    private UnityEngine.Events.UnityAction m_ButtonListener;

    /// <summary>
    /// Local z given to each power icon.
    /// </summary>
    public float m_PowerIconDepth = -400.0f;

    /// <summary>
    /// First icon registered for each power; SelectPower and UpdateQuest look icons up here.
    /// </summary>
    protected Dictionary<EPower, PowerIcon> m_IconByPower = new Dictionary<EPower, PowerIcon>();

    public void InitPowerQuest(GameObject aPowerIconTemplate, PowerInfoPanel aPowerInfoPanel, PowerQuestData aData, int aIndex, AnchorList aAnchorPreSetting)
    {
        m_PowerIconTemplate = aPowerIconTemplate;
        m_PowerInfoPanel = aPowerInfoPanel;
        m_QuestIndex = aIndex;
        m_LinkShieldList = new List<GameObject>();
        m_PowerIconList = new List<PowerIcon>();

        //usefull to hide them from the empty prefab in case they are not used
        for (int i = 0; i < m_Anchors.Length; i++)
        {
            m_Anchors[i].gameObject.SetActive(false);
        }
        
        // Anchor fractions scale the image size: an 800 × 600 image and anchor (0.5, -0.2) put the
        // reward at (400, -120). Anchors[0] is the reward and power i uses Anchors[i + 1], so the
        // list needs one more entry than the required powers.
        Vector2 tmpRewardAnchor = new Vector2(m_QuestImage.rectTransform.rect.size.x * aAnchorPreSetting.Anchors[0].x, m_QuestImage.rectTransform.rect.size.y * aAnchorPreSetting.Anchors[0].y);
        m_RewardAnchor.transform.localPosition = new Vector3(tmpRewardAnchor.x, tmpRewardAnchor.y, 0);

        // Must come after the reward anchor is placed, since the chest is positioned from it.
        SetupChest();
        for (int i = 0; i < aData.m_PowerRequired.Length; i++)
        {
            EPower tmpPower = aData.m_PowerRequired[i];
            PowerIcon newIcon = SetupPowerIcon(tmpPower, aAnchorPreSetting.Anchors[i + 1]);
            // Whether the power is unlocked decides below whether the second link line shows.
            bool isPowerUnlocked = SetupPowerIconState(tmpPower, newIcon);
            SetupLink(newIcon, tmpPower, isPowerUnlocked);
        }
        SetupText(m_QuestName, aData.m_NameLocID.Text);
        SetupText(m_Loot, aData.m_BitReward.ToString());

        //hide the reward
        m_RewardAnchor.gameObject.SetActive(false);

        //dispose the reference
        aData.m_AssociatedVisual.Dispose();

        // Runs last because it looks up icons that SetupLink has registered.
        UpdateQuest(aData);
    }

    public void CleanPowerQuest()
    {
        // Turns off the claim animation and button that UpdateQuestStatus may have enabled, so a
        // reused panel starts unclaimable.
        m_Chest.GetComponent<Animator>().enabled = false;
        m_Chest.GetComponent<ButtonIgloo>().enabled = false;

        m_ChestSparkle.SetActive(false);
        m_ChestFlash.SetActive(false);

        // A fresh dictionary drops the icon entries before those icons are destroyed below.
        m_IconByPower = new Dictionary<EPower, PowerIcon>();
        for (int i = 0; i < m_LinkShieldList.Count; i++)
        {
            Destroy((m_LinkShieldList[i]));
        }
        m_LinkShieldList.Clear();
        for (int i = 0; i < m_PowerIconList.Count; i++)
        {
            Destroy(m_PowerIconList[i].gameObject);
        }
        m_PowerIconList.Clear();

        // Removal only happens when a listener was stored, so a second call removes nothing.
        var tmpButton = m_Chest.GetComponent<ButtonIgloo>();
        if (tmpButton != null && m_ButtonListener != null)
        {
            tmpButton.onClick.RemoveListener(m_ButtonListener);
            m_ButtonListener = null;
            tmpButton = null;
        }
    }
	
    public PowerIcon SetupPowerIcon(EPower aEPower, Vector2 aAnchorPosition)
    {
        // Each icon is tracked for destruction and wired to OnPowerClick before being placed.
        PowerIcon newIcon = (GameObject.Instantiate(m_PowerIconTemplate) as GameObject).GetComponent<PowerIcon>();

        m_PowerIconList.Add(newIcon);
        newIcon.SetPower(aEPower);
        newIcon.HidePowerLevel();
        newIcon.OnPowerSelected += OnPowerClick;
        newIcon.transform.SetParent(this.transform);

        newIcon.gameObject.transform.localScale = Vector3.one;

		Vector2 tmpResultAnchorPowerIcon = new Vector2(m_QuestImage.rectTransform.rect.size.x * aAnchorPosition.x, m_QuestImage.rectTransform.rect.size.y * aAnchorPosition.y);
		// X and y come from the anchor fractions times the image size, as for the reward; z is
		// m_PowerIconDepth, -400 by default.
		newIcon.gameObject.transform.localPosition = new Vector3(tmpResultAnchorPowerIcon.x,tmpResultAnchorPowerIcon.y, m_PowerIconDepth);

        return newIcon;
    }

    private void UpdateQuest(PowerQuestData aData)
    {
        //Update chest and associated state
        UpdateQuestStatus(aData);

        //update powericon in powerinfo
        if (m_IconByPower.ContainsKey(this.m_PowerInfoPanel.m_CurrentDisplayedPower))
        {
            // Re-applies the selection when the info panel already shows one of this quest's
            // powers, without the callout sound.
            SelectPower(this.m_PowerInfoPanel.m_CurrentDisplayedPower, false);
        }
    }

    protected void SetupChest()
    {
        //original chest
        m_Chest.transform.SetParent(this.transform);
        m_Chest.GetComponent<RectTransform>().localScale = Vector3.one;
        m_Chest.transform.position = Vector3.zero;
        // Vector3.back is (0, 0, -1), so the chest sits 20 units toward negative z from the reward
        // anchor; the opened chest below gets the same spot.
        m_Chest.transform.localPosition = m_RewardAnchor.transform.localPosition + 20.0f * Vector3.back;
        m_Chest.SetActive(true);
        
        // Stored so CleanPowerQuest can remove this exact listener.
        m_ButtonListener = OnChestClicked;
        m_Chest.GetComponent<ButtonIgloo>().onClick.AddListener(m_ButtonListener);
        
        //opened chest
        m_ChestOpened.SetActive(false);
        m_ChestOpened.transform.SetParent(this.transform);
        m_ChestOpened.GetComponent<RectTransform>().localScale = Vector3.one;
        m_ChestOpened.transform.position = Vector3.zero;
        m_ChestOpened.transform.localPosition = m_RewardAnchor.localPosition + 20.0f * Vector3.back;
    }

    protected void SetupLink(PowerIcon aPowerIcon, EPower aPower, bool aIsUnlocked)
    {
        //Setup link
        m_LinkShieldList.Add(Instantiate(m_LinkShield));
        var tmpLinkShield = m_LinkShieldList[m_LinkShieldList.Count - 1];

        tmpLinkShield.SetActive(true);
        tmpLinkShield.transform.SetParent(this.transform);
        // Each shield is moved by a fixed (0.33, 0.33, -0.33) world offset.
        tmpLinkShield.transform.position -= OFFSET_LINK_SHIELD;

        LineRenderer[] lines = tmpLinkShield.GetComponentsInChildren<LineRenderer>();

        for (int i = 0; i < lines.Length; i++)
        {
            // Every line runs from the icon (point 0) to the lock (point 1) in world positions, so
            // the icon must be placed before this call.
            lines[i].SetPosition(1, m_Lock.transform.position);
            lines[i].SetPosition(0, aPowerIcon.transform.position);
        }
        // The second line shows only when the power is unlocked; the prefab needs at least two
        // LineRenderers.
        lines[1].enabled = aIsUnlocked;

        // A power required twice keeps its first icon in the dictionary.
        if (!m_IconByPower.ContainsKey(aPower))
        {
            m_IconByPower.Add(aPower, aPowerIcon);
        }
    }
    
    private void UpdateQuestStatus(PowerQuestData aQuestData)
    {
        // Saved status tells whether the reward was already claimed; the validated status tells
        // whether the requirements are met now.
        PowerQuestStatus tmpCurrentSavedStatus = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestProgressions[m_QuestIndex].m_Status;
        PowerQuestStatus tmpCurrentStatus = PowerQuest.ValidateQuest(aQuestData);

        // The lock shows by default; only a completed quest can hide it.
        m_Lock.SetActive(true);

        switch(tmpCurrentStatus)
        {
			case PowerQuestStatus.COMPLETED:
	            // Completed but not yet claimed: the chest animates, its button is enabled for
	            // OnChestClicked, and the lock hides. Already claimed: the opened chest replaces
	            // it. Any other status leaves the closed chest and the lock.
	            if (tmpCurrentSavedStatus != PowerQuestStatus.COMPLETED)
	            {
	                //play animation
	                m_Chest.GetComponent<Animator>().enabled = true;
	                m_Chest.GetComponent<ButtonIgloo>().enabled = true;
	                m_Lock.SetActive(false);
	            }
	            else
	            {
	                SetChestOpened();
	            }
	        break;
        }
    }

    public void OnPowerClick(EPower aPower)
    {
        SelectPower(aPower, true);
    }

    private void SelectPower(EPower aPower, bool aPlayCalloutSound)
    {
        if (aPlayCalloutSound)
        {
            MonoSingleton<GameAudioManager>.Instance.PlayPowerCalloutSoundASynch(aPower);
        }

        // The previously selected icon is first set back to its locked or available look.
        if (m_PowerSelected != EPower.NONE && m_IconByPower.ContainsKey(m_PowerSelected))
        {
            SetupPowerIconState(m_PowerSelected, m_IconByPower[m_PowerSelected]);
        }

        m_PowerSelected = aPower;

        // aPower must have an icon in this panel, or the lookup throws.
        m_IconByPower[aPower].SetIsSelected();
        m_IconByPower[aPower].SetIsCurrentlySelected();

        // The info panel comes from the nearest PowerCollection parent, not from m_PowerInfoPanel.
        GetComponentInParent<PowerCollection>().PowerInfoPanel.SetPower(aPower, -1);

        UpdatePowerCollectionScreen(aPower);
    }

    /// <summary>
    /// Displayed the new powers in the power screen
    /// </summary>
    /// <param name="aPower">A power.</param>
    private void UpdatePowerCollectionScreen(EPower aPower)
    {
        PowerCollectionScreen tmpPowerCollectionScreen = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen) as PowerCollectionScreen;
        tmpPowerCollectionScreen.SelectedPower = aPower;
    }

    protected void SetupText(TextMeshProUGUI aLabel, string aString)
    {
        aLabel.text = aString;
    }

    protected bool SetupPowerIconState(EPower aPower, PowerIcon aIcon)
    {
        PowerProgressionManager tmpProgressionManager = MonoSingleton<ProgressionManager>.Instance.PowerProgression;

        if (!tmpProgressionManager.IsPowerUnlocked(aPower))
        {
            // A locked power reports false so the unlocked link line stays hidden.
            aIcon.SetIsLocked(false);
            return false;
        }

        aIcon.SetIsAvailable();
        return true;
    }
	
	
    public void OnChestClicked()
    {
		//save value of the quest
        MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuestProgressions[m_QuestIndex].m_Status = PowerQuestStatus.COMPLETED;

        //give the loot
        PowerQuestData tmpPowerQuest = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuests.m_Quests[m_QuestIndex];

        // Completion is written to progression before the bits are added and saved, and the popup
        // then shows the quest name and bit amount.
        MonoSingleton<LootManager>.Instance.AddMemoryBitsToWalletAndSave(tmpPowerQuest.m_BitReward, EEconomyEventLocation.PowerQuestCompletion, true);

        string LootMessageTitle = tmpPowerQuest.m_NameLocID.Text;
        string LootMessageValue = tmpPowerQuest.m_BitReward.ToString();

        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.RewardPopup, new object[] { LootMessageTitle, LootMessageValue });

		// Runs on the CoroutineManager instance rather than on this object.
		MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitingTimeChestOpened());
		
		MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.HasPowerQuestToOpen();
    }

	IEnumerator WaitingTimeChestOpened()
	{
		// The opened chest appears only after the one-second wait between the two sounds.
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("OpenChest", 1.0f);
		yield return new WaitForSeconds(1.0f);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Celebration_SFX", 1.0f);
		
        SetChestOpened();
	}

    public void SetChestOpened()
    {
        // Stops the animator's playback before swapping the closed chest for the opened one.
        m_Chest.GetComponent<Animator>().StopPlayback();
        m_Chest.SetActive(false);
        m_ChestOpened.SetActive(true);
    }
}
