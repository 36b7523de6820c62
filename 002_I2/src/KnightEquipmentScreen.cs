using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// KnightEquipmentScreen.cs
/// Description: This class is responsible for updating the gui as well as apply player input on the knight equipment screen.
/// </summary>
public class KnightEquipmentScreen : UIScreen
{
    public KnightEquipmentDescriptionView DescriptionPanel;
    public List<KnightEquipmentSlotView> EquipmentSlotList;
    public ButtonIgloo m_NextKnightButton;
    public ButtonIgloo m_PreviousKnightButton;
    public ButtonIgloo m_BackButton;

    private KnightEquipmentProgressionManager mProgressionManager;
    private InventoryManager mInventoryManager;
    private EKnightType mCurrentKnightType;
    private CharacterStats mKnightStats = new CharacterStats();
    private KnightEquipmentProgressionData mSelectedSlotData;

    /// <summary>
    /// One counter per equipment slot, indexed by slot type. It is bumped for every completed
    /// upgrade of any knight, so slot type values must stay below 4.
    /// </summary>
    private int[] m_UpgradeCount = new int[4];

    private void Awake()
    {
        // Adds a pool of one for the notch upgrade loop effect before the UI pools are loaded.
        // OnDestroy removes these pools.
        FXManager.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_NOTCH_UPGRADE_LOOP], 1);
        FXManager.Instance.LoadUISPecificPools(null);
    }

    /// <summary>
    /// Method called on the Unity3D Start event.
    /// </summary>
    private void Start()
    {
        StartCoroutine(Init());

        InputManager.Instance.OnBackButtonPressed += OnClickBackButton;
    }

    /// <summary>
    /// Method responsible for initializing and arranging the screen's component for display to the user.
    /// </summary>
    /// <returns>IEnumerator</returns>
    private IEnumerator Init()
    {
        UnityScreenManagerGame.Instance.HideTransition();

        mCurrentKnightType = EquipmentKnigthSpawnManager.Instance.CurrentKnightType;
        mProgressionManager = ProgressionManager.Instance.EquipmentProgression;
        mInventoryManager = InventoryManager.Instance;

        KnightEquipmentProgression progression =
            mProgressionManager.GetKnightProgression(mCurrentKnightType);

        // Fills mKnightStats in place for the current knight. This has to happen before the
        // description panel and the slots read it.
        ProgressionManager.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(mKnightStats, mCurrentKnightType);

        DescriptionPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progression);

        RegisterSlotSelectedListeners();
        // Quiet update, so opening the screen plays no level-up effects.
        UpdateSlotsDisplay(true);

        InventoryManager.Instance.Wallet.OnWalletUpdate += OnMemoryBitUpdated;
        mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
        EquipmentKnigthSpawnManager.Instance.OnKnightChanged += OnKnightChanged;
        EquipmentKnigthSpawnManager.Instance.OnKnightMovedToIdlePosition += OnKnightReady;

        EnableKnightButtons();

        yield return null;
    }

    private void EnableKnightButtons()
    {
        // Switching needs at least two unlocked knights. With only one, both arrows stay disabled.
        bool atLeastTwoUnlockedKnight = ProgressionManager.Instance.GetUnlockedPlayerList().Count >= 2;

        m_NextKnightButton.interactable = atLeastTwoUnlockedKnight;
        m_PreviousKnightButton.interactable = atLeastTwoUnlockedKnight;
        m_BackButton.interactable = true;

        // Relies on ETutorialStep ordering. Up to and including EquipmentSwitchKnightToMacy, all
        // three buttons are disabled, back included.
        if (TutorialManager.IsInstantiated && TutorialManager.Instance.IsTutorialActive &&
            TutorialManager.Instance.GetCurrentSubStep() <= ETutorialStep.EquipmentSwitchKnightToMacy)
        {
            DisableKnightButtons();
        }
    }

    private void DisableKnightButtons()
    {
        m_NextKnightButton.interactable = false;
        m_PreviousKnightButton.interactable = false;
        // The back button is disabled too, and OnClickBackButton checks its interactable flag, so
        // the device back press is blocked as well.
        m_BackButton.interactable = false;
    }

    private void OnKnightChanged(EKnightType aNewKnight)
    {
        // Reads the knight from the spawn manager; the event argument is ignored.
        mCurrentKnightType = EquipmentKnigthSpawnManager.Instance.CurrentKnightType;

        ProgressionManager.Instance.KnightProgression.UpdateKnightStatsFromKnightProgressionData(mKnightStats, mCurrentKnightType);
        // Quiet update, so switching knights does not replay level-up effects on the slots.
        UpdateSlotsDisplay(true);
    }

    private void OnKnightReady()
    {
        // Button state is re-evaluated once the knight reaches its idle position, which re-applies
        // the tutorial restriction.
        EnableKnightButtons();
    }

    public void OnNextKnightButtonClick()
    {
        EquipmentKnigthSpawnManager.Instance.SelectNextKnight();
    }

    public void OnPreviousKnightButtonClick()
    {
        EquipmentKnigthSpawnManager.Instance.SelectPreviousKnight();
    }

    /// <summary>
    /// Register slot selected listeners.
    /// </summary>
    private void RegisterSlotSelectedListeners()
    {
        for (int i = 0; i < EquipmentSlotList.Count; i++)
        {
            KnightEquipmentSlotView view = EquipmentSlotList[i];
            view.OnSlotSelected += OnSlotClick;
        }
    }

    /// <summary>
    /// Updates all the slots display.
    /// </summary>
    /// <param name="aQuietImmediateUpdate">If set to <c>true</c> update without playing components animation.</param>
    private void UpdateSlotsDisplay(bool aQuietImmediateUpdate = false)
    {
        KnightEquipmentProgression progression = mProgressionManager.GetKnightProgression(mCurrentKnightType);

        for (int i = 0; i < EquipmentSlotList.Count; i++)
        {
            KnightEquipmentSlotView slotView = EquipmentSlotList[i];

            // The list index is cast to a slot type and also indexes ProgressionByEquipmentSlot.
            // EquipmentSlotList must therefore be ordered like EBlueprintEquipmentSlotType.
            slotView.Init(
                mProgressionManager,
                mInventoryManager,
                mCurrentKnightType,
                (EBlueprintEquipmentSlotType)i,
                FormatSpriteName(mCurrentKnightType, (EBlueprintEquipmentSlotType)i)
            );
            slotView.UpdateSlotInfo(progression.ProgressionByEquipmentSlot[i], aQuietImmediateUpdate);
        }

        DescriptionPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progression);
    }

    /// <summary>
    /// Format a sprite name.
    /// </summary>
    /// <returns>The formatted name.</returns>
    /// <param name="aKnightType">A knight type.</param>
    /// <param name="aBlueprintEquipmentType">A blueprint equipment type.</param>
    private string FormatSpriteName(EKnightType aKnightType, EBlueprintEquipmentSlotType aBlueprintEquipmentType)
    {
        // The knight name followed by the slot name.
        string sprite = aKnightType.ToString() + aBlueprintEquipmentType.ToString();

        // remove pads from name to obtain the real spritename: ie: PadsGloves => UiMacyGlove_Ui vs UiPaulaPadsBoots_Ui
        if (sprite.IndexOf("Pads") != 0)
        {
            sprite = sprite.Replace("Pads", string.Empty);
        }

        return sprite;
    }

    /// <summary>
    /// Executes when the object is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        for (int i = 0; i < EquipmentSlotList.Count; i++)
        {
            KnightEquipmentSlotView view = EquipmentSlotList[i];
            view.OnSlotSelected -= OnSlotClick;
        }

        InventoryManager.Instance.Wallet.OnWalletUpdate -= OnMemoryBitUpdated;
        mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
        // Removes the pools added in Awake.
        FXManager.Instance.RemoveUISpecificPools();

        InputManager.Instance.OnBackButtonPressed -= OnClickBackButton;

        base.OnDestroy();
    }

    /// <summary>
    /// Raises the memory bit updated event.
    /// </summary>
    /// <param name="aCurrencyType">A currency type.</param>
    /// <param name="aTotal">A total.</param>
    private void OnMemoryBitUpdated(ECurrencyType aCurrencyType, int aTotal)
    {
        // Only memory bit changes refresh the slots, and the update is not quiet, so level changes
        // can animate.
        if (aCurrencyType == ECurrencyType.MemoryBit)
        {
            UpdateSlotsDisplay();
        }
    }

    /// <summary>
    /// Raises the click Blueprint button event.
    /// </summary>
    public void OnClickScanButton()
    {
        UnityScreenManagerGame.Instance.ChangeLevel(EScene.ShieldScanner, true, null, true, false, true);
        SaveManager.Instance.SaveGameData(null);
    }

    /// <summary>
    /// Raises the click back button event.
    /// </summary>
    public void OnClickBackButton()
    {
        // During the tutorial on this screen, a back press only detaches this handler and does not
        // leave. Later device back presses no longer reach this screen.
        if (TutorialManager.Instance.IsTutorialActive &&
            TutorialManager.Instance.CurrentMonitoredScreen == EScreen.KnightEquipmentScreen &&
            !VideoPlaybackManager.Instance.IsPlaying)
        {
            InputManager.Instance.OnBackButtonPressed -= OnClickBackButton;
        }
        else if (m_BackButton.interactable)
        {
            // Leaving is ignored while the loading screen is shown or a video plays.
            if (!ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) &&
                !VideoPlaybackManager.Instance.IsPlaying)
            {
                // Detached before changing scene, so a repeated press cannot start a second scene
                // change.
                InputManager.Instance.OnBackButtonPressed -= OnClickBackButton;

                UnityScreenManagerGame.Instance.GoToPreviousScene(true);
                SaveManager.Instance.SaveGameData(null);
            }
        }
    }

    /// <summary>
    /// Raises the slot click event.
    /// </summary>
    /// <param name="aSlotData">A slot data.</param>
    private void OnSlotClick(KnightEquipmentProgressionData aSlotData)
    {
        mSelectedSlotData = aSlotData;
        // true shows the next-level preview for the clicked slot.
        DescriptionPanel.UpdateStatDisplayData(mCurrentKnightType, mKnightStats, aSlotData, true);
    }

    /// <summary>
    /// Raises the upgrade completed event.
    /// </summary>
    /// <param name="aSlotType">A slot type.</param>
    /// <param name="aKnightType">A knight type.</param>
    /// <param name="aProgressionData">A progression data.</param>
    /// <param name="aFullEquipmentUpgrade">if set to <c>true</c> a full equipment upgrade.</param>
    private void OnUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType,
                                    EKnightType aKnightType,
                                    KnightEquipmentProgressionData aProgressionData,
                                    bool aFullEquipmentUpgrade)
    {
        // The display is refreshed only for the knight on screen. The upgrade counter below counts
        // every knight.
        if (aKnightType == mCurrentKnightType)
        {
            KnightEquipmentProgression progression = mProgressionManager.GetKnightProgression(mCurrentKnightType);

            DescriptionPanel.UpdateAllDisplayData(mCurrentKnightType, mKnightStats, progression);

            // Restores the selected slot's next-level preview, which the full refresh above
            // replaces.
            if (mSelectedSlotData != null)
            {
                DescriptionPanel.UpdateStatDisplayData(mCurrentKnightType, mKnightStats, mSelectedSlotData, true);
            }

            DescriptionPanel.ShowLevelUpAnim(
                mCurrentKnightType,
                mKnightStats,
                progression.ProgressionByEquipmentSlot[(int)aSlotType]
            );

            if (aFullEquipmentUpgrade)
            {
                // After a full equipment upgrade, knight switching and back stay blocked until the
                // knight stops spinning.
                StartCoroutine(BlockInputWhileEquipmentUpgrade());
            }
        }

        m_UpgradeCount[(int)aSlotType] = m_UpgradeCount[(int)aSlotType] + 1;
    }

    /// <summary>
    /// Blocks the input while equipment upgrade.
    /// </summary>
    /// <returns>The input while equipment upgrade.</returns>
    private IEnumerator BlockInputWhileEquipmentUpgrade()
    {
        // both regular upgrade and large upgrade will disable the knight buttons when finished
        DisableKnightButtons();

        yield return null; // wait for FX to start playing else the Visual Controller may not consider himself upgrading

        // wait more for the knight to be done spinning
        KnightVisualController visualController =
            EquipmentKnigthSpawnManager.Instance.CurrentKnight.GetComponent<KnightVisualController>();
        // Without a visual controller, the buttons come back after a single frame.
        if (visualController)
        {
            while (visualController.UpgradingKnight)
            {
                yield return null;
            }
        }

        // Goes through EnableKnightButtons, so the tutorial restriction still applies.
        EnableKnightButtons();
    }
}
