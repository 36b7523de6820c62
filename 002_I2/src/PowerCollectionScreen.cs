/*
 * Shows the power collection and a quest view, switching between two grids with paired tab buttons
 * and tracking which view is open in m_IsInQuestScreen. Awake registers UI effect pools, fills the
 * unlocked/total counts in the dropdown labels, localizes the labels and subscribes to back-button
 * and quest events. OnDestroy removes those subscriptions and the pools. The scan, friend scan,
 * try-it and back actions each leave the screen, and while the quest view is open they call
 * OnExitQuestScreen with a tag naming the destination. Category presses filter the power grid by
 * color.
 */
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;
using TMPro;
using I2.Loc;

public class PowerCollectionScreen : PowerCollection
{
    public PowerQuestScreen PowerQuestScreen;
    public ButtonIgloo ScanButton;
    public GameObject QuestGrid;
    public ButtonIgloo m_BackButton;

    public GameObject CollectionButton;
    public GameObject CollectionButtonSelected;
    public GameObject QuestButton;
    public GameObject QuestButtonSelected;

    public TextMeshProUGUI m_PowerLabel;
    public TextMeshProUGUI m_QuestLabel;
    public TextMeshProUGUI m_CollectionLabel;

    bool m_IsInQuestScreen;

    int m_NbPowerTaps;

    private void Awake()
    {
        // Each pool is registered with its instance count first, and LoadUISPecificPools then
        // loads them all together; OnDestroy releases them through RemoveUISpecificPools.
        MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 3);
        MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.SCAN_CELEBRATION], 1);
        MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.RESCAN_STAR], 1);
        MonoSingleton<FXManager>.Instance.LoadUISPecificPools(null);

        SetChoicesNbPower();

        // SetInactiveIconQuest detaches itself the first time it fires, and OnDestroy detaches it
        // again in case the event never fired.
        MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.OnNoMoreQuestToOpened += SetInactiveIconQuest;
        // The quest icon is visible only while at least one power quest is still waiting to be
        // opened.
        PowerQuestScreen.m_IconQuest.SetActive(MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.HasPowerQuestToOpen());
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnClickBack;

        m_PowerLabel.text = LocalizationManager.GetTermTranslation("Power/AllPowers", false);
        m_QuestLabel.text = LocalizationManager.GetTermTranslation("Screen/PowerCollection/Quest", false);
        m_CollectionLabel.text = LocalizationManager.GetTermTranslation("Screen/PowerCollection/Collection", false);
    }

    /// <summary>
    /// Start resets the view state so the screen opens on the collection grid with the quest grid
    /// hidden and the tap counter at zero.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if(QuestGrid != null)
        {
            QuestGrid.SetActive(false);
        }
        m_IsInQuestScreen = false;
        m_NbPowerTaps = 0;
    }

    /// <summary>
    /// Hides the quest icon and unsubscribes, so it runs at most once per subscription.
    /// </summary>
    void SetInactiveIconQuest()
    {
        PowerQuestScreen.m_IconQuest.SetActive(false);
        MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.OnNoMoreQuestToOpened -= SetInactiveIconQuest;
    }

    /// <summary>
    /// Dropdown index 0 holds the count across all colors and indexes 1 to 5 hold one color each;
    /// this order must match the cases in OnPowerCategoryPressed.
    /// </summary>
    public void SetChoicesNbPower()
    {
        UpdateDropdownText(EPowerColor.NONE, 0);  
        UpdateDropdownText(EPowerColor.BLUE, 1);
        UpdateDropdownText(EPowerColor.GREEN, 2);
        UpdateDropdownText(EPowerColor.RED, 3);
        UpdateDropdownText(EPowerColor.WHITE, 4);
        UpdateDropdownText(EPowerColor.YELLOW, 5);
    }

    /// <summary>
    /// Builds a rich-text label such as
    /// "&lt;color=A&gt;12&lt;/color&gt;&lt;color=B&gt;/40&lt;/color&gt;" for 12 unlocked out of 40
    /// released powers. The unlocked count keeps the label's current color, and the slash and total
    /// are white.
    /// </summary>
    void UpdateDropdownText(EPowerColor aColor, int labelIndex)
    {
        string total, totalUnlocked, temp;
        Color color = DropDownChoicesNbPower[labelIndex].GetComponent<TextMeshProUGUI>().color;

        if (aColor == EPowerColor.NONE)
        {
            totalUnlocked = PowerUtil.GetAllUnlockedReleasedPower().Count.ToString();
            total = PowerUtil.GetAllReleasedPower().Count.ToString();
        }
        else
        {
            totalUnlocked = PowerUtil.GetUnlockedReleasedPowerByColor(aColor).Count.ToString();
            total = PowerUtil.GetReleasedPowerByColor(aColor).Count.ToString();
        }
        temp = "<color=" + ColorUtil.ColorToHex(color) + ">" +
                totalUnlocked + "</color><color=" + ColorUtil.ColorToHex(Color.white) + ">/" +
                total + "</color>";
        DropDownChoicesNbPower[labelIndex].GetComponent<TextMeshProUGUI>().text = temp;
        // The same text goes to the list entry and to the current-choice display at the same
        // index, so both arrays need at least six entries.
        m_DropDownListCurrentChoicesNbPower[labelIndex].GetComponent<TextMeshProUGUI>().text = temp;
    }

    public void OnClickCollection()
    {
        CollectionButton.SetActive(false);
        CollectionButtonSelected.SetActive(true);
        QuestButton.SetActive(true);
        QuestButtonSelected.SetActive(false);
        m_IsInQuestScreen = false;

        // Unlike the other exits, this call does not check m_IsInQuestScreen, so it also runs when
        // the collection tab is already showing.
        PowerQuestScreen.OnExitQuestScreen("PowerCollection");
        PowerGrid.gameObject.SetActive(true);
        // The true argument includes inactive children, so every text in the grid is flagged as
        // changed once the grid is active again.
        TextMeshProUGUI[] textMeshes = PowerGrid.GetComponentsInChildren<TextMeshProUGUI>(true);
        for (int i = 0; i < textMeshes.Length; ++i)
        {
            textMeshes[i].hasChanged = true;
        }
        QuestGrid.SetActive(false);
    }
    protected override void OnPowerSelected(EPower aPower)
    {
        base.OnPowerSelected(aPower);
        // Counts every power selection since Start; nothing else in this class reads or resets the
        // counter.
        ++m_NbPowerTaps;
    }

    /// <summary>
    /// Mirrors OnClickCollection: it swaps which tab buttons show as selected, then hands control
    /// to the quest screen and swaps the grids.
    /// </summary>
    public void OnClickQuest()
    {
        CollectionButton.SetActive(true);
        CollectionButtonSelected.SetActive(false);
        QuestButton.SetActive(false);
        QuestButtonSelected.SetActive(true);
        m_IsInQuestScreen = true;

        this.PowerQuestScreen.OnEnterQuestScreen();
        PowerGrid.gameObject.gameObject.SetActive(false);
        QuestGrid.SetActive(true);
    }

    /// <summary>
    /// The scan button is locked and unlocked together with the base navigation; the null checks
    /// let the screen work without a scan button.
    /// </summary>
    protected override void OnLockAllNavigation()
    {
        base.OnLockAllNavigation();
        if (ScanButton != null)
        {
            ScanButton.interactable = false;
        }
    }

    protected override void OnUnlockAllNavigation()
    {
        base.OnUnlockAllNavigation();
        if (ScanButton != null)
        {
            ScanButton.interactable = true;
        }
    }

    public void OnClickScanButton()
    {
        // UnloadCurrentScreen is an empty override in this class, so this call does nothing here.
        UnloadCurrentScreen();
        if (MonoSingleton<TutorialManager>.IsInstantiated == true)
        {
            // Because && binds tighter than ||, the level changes when no tutorial is active or
            // when the active tutorial is not at the power-scan step. If TutorialManager is not
            // instantiated, nothing happens.
            if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive == false ||
                MonoSingleton<TutorialManager>.Instance.IsTutorialActive == true &&
                MonoSingleton<TutorialManager>.Instance.IsTutorialPowerScan() == false)
            {
                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ShieldScanner, true, null, true, false, false);
                if (m_IsInQuestScreen)
                {
                    PowerQuestScreen.OnExitQuestScreen("ScanScreen");
                }
            }
        }
    }

    public void OnClickFriendScan()
    {
        // Moves the selected power into slot 0. If it is already equipped at index 2, slots 0 and
        // 2 are swapped. If it is not equipped, slot 0 is overwritten with it.
        if (MonoSingleton<InventoryManager>.Instance.GetEquippedPowers() != null)
        {
            if (MonoSingleton<InventoryManager>.Instance.IsPowerEquipped(mSelectedPower))
            {
                int aIndex = MonoSingleton<InventoryManager>.Instance.GetEquippedPowerIndex(mSelectedPower);
                if (aIndex != 0)
                {
                    MonoSingleton<InventoryManager>.Instance.SwapPower(0, aIndex);
                }
            }
            else
            {
                MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, mSelectedPower);
            }
        }
        UnloadCurrentScreen();

        // The handler is attached before ChangeLevel so it can catch the load. Removing it later
        // with a new delegate works because delegates compare equal by target and method.
        ScreenManager.OnScreenLoaded += new System.Action<RData, UIScreen>(OnFriendScanScreenLoaded);
        MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.FriendScan.ToString(), 1.0f);
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.FriendScan, true, null, true, false, true);
        if (m_IsInQuestScreen)
        {
            PowerQuestScreen.OnExitQuestScreen("ShareScreen");
        }
    }

    private void OnFriendScanScreenLoaded(RData aRData, UIScreen aScreen)
    {
        // Loads of other screens are ignored, and the handler stays attached until the friend scan
        // screen itself arrives.
        if (aRData == EScreenMap.Value[EScreen.FriendScanScreen].m_Screen)
        {
            ScreenManager.OnScreenLoaded -= new System.Action<RData, UIScreen>(OnFriendScanScreenLoaded);
            FriendScanScreen lScreen = (FriendScanScreen)aScreen;
            lScreen.SetPower(mSelectedPower);
        }
    }

    /// <summary>
    /// Starts the configured try-it mission and then rebuilds the setup: a party of only the last
    /// used knight and only the selected power equipped, in slot 0.
    /// </summary>
    public void OnClickTryPowerButton()
    {
        UnloadCurrentScreen();
        MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(MonoSingleton<CombatManager>.Instance.m_TryItNowMissionData.target as MissionData);

        EKnightType lLastUsedKnight = MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight();
        MonoSingleton<ProgressionManager>.Instance.ClearParty();
        MonoSingleton<ProgressionManager>.Instance.AddPlayerToParty(lLastUsedKnight);
        MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
        MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, mSelectedPower);
        // 2147483647 is int.MaxValue, the largest charge an int can express.
        MonoSingleton<PowerActivationManager>.Instance.ChargePower(2147483647);
        // GREATEST_HITS also equips STRONGHOLD_OF_RESOLUTION in slot 1 and records it as the last
        // used power.
        if (mSelectedPower == EPower.GREATEST_HITS)
        {
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(1, EPower.STRONGHOLD_OF_RESOLUTION);
            MonoSingleton<PowerActivationManager>.Instance.LastUsedPower = EPower.STRONGHOLD_OF_RESOLUTION;
        }
        if (m_IsInQuestScreen)
        {
            PowerQuestScreen.OnExitQuestScreen("TryItScreen");
        } 
    }

    public override void OnClickBack()
    {
        // The hardware back button subscribed in Awake also comes here, so it is ignored while the
        // on-screen back button is not interactable.
        if (m_BackButton.interactable)
        {
            base.OnClickBack();
            if (m_IsInQuestScreen)
            {
                PowerQuestScreen.OnExitQuestScreen("Back");
            }
        }        
    }

    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnClickBack;
        MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();
        MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.OnNoMoreQuestToOpened -= SetInactiveIconQuest;
        base.OnDestroy();
    }

    /// <summary>
    /// The override has no body and does not call base, so the base unloading never runs for this
    /// screen.
    /// </summary>
    protected override void UnloadCurrentScreen()
    {
    }

    public override void OnPowerCategoryPressed(int aIndex)
    {
        base.OnPowerCategoryPressed(aIndex);
        // Index 0 lists all released powers and indexes 1 to 5 filter by color in the dropdown
        // order. Any other index leaves the grid unchanged, but the dropdown still gets its press.
        switch (aIndex)
        {
            case 0:
                PowerGrid.DisplayAllPowers(PowerUtil.GetAllReleasedPower());
                break;
            case 1:
                PowerGrid.DisplayPowerByColor(EPowerColor.BLUE, true);
                break;
            case 2:
                PowerGrid.DisplayPowerByColor(EPowerColor.GREEN, true);
                break;
            case 3:
                PowerGrid.DisplayPowerByColor(EPowerColor.RED, true);
                break;
            case 4:
                PowerGrid.DisplayPowerByColor(EPowerColor.WHITE, true);
                break;
            case 5:
                PowerGrid.DisplayPowerByColor(EPowerColor.YELLOW, true);
                break;
            default:
                break;
        }
        OnDropDownPressed();
    }
}
