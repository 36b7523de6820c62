using System;
using System.Collections.Generic;
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// KnightEquipmentSlotView.cs
/// Description: This class is responsible for updating the slot display on the knight equipment menu.
/// </summary>
public class KnightEquipmentSlotView : MonoBehaviour
{
    public KnightEquipmentBlueprintView BlueprintView;

    public TextMeshProUGUI ImproveCostLabel;
    public TextMeshProUGUI UpgradeCostLabel;

    public ButtonIgloo ImproveButton;
    public ButtonIgloo ConfirmButton;
    public ButtonIgloo UpgradeButton;
    public ButtonIgloo ItemSelectionButton;

    public ImageIgloo ItemImage;
    public ImageIgloo m_BluePrintIcon;
    public LinkImageIgloo m_BuildBluePrintIcon;
    public ImageIgloo LockIcon;

    public KnightEquipmentBuildView BuildView;

    public GameObject TutorialSlotDisabledDisplay;

    public List<ETutorialStep> FromTutorialStepToDisplay;

    public GameObject Completed;

    private KnightEquipmentSlotProgressionView mSlotProgressionView;
    private KnightEquipmentProgressionManager mProgressionManager;
    private InventoryManager mInventoryManager;
    private KnightEquipmentProgressionData mSlotProgression;
    private EKnightType mKnightType;
    private EBlueprintEquipmentSlotType mSlotType;
    /// <summary>
    /// Indexed by tier, plus one while an upgrade waits to be collected. That sum must stay within
    /// 0 to 5.
    /// </summary>
    private readonly string[] EQUIPMENT_SPRITE_CODE_BY_TIER = { "05", "15", "30", "50", "74", "75" };

    // we will use this to set display opacity
    public float m_OpacityFactorAreRequirementFulfilled = 0.35f;

    private string m_EquipmentSriteName;

    /// <summary>
    /// Event triggered when a slot is selected.
    /// </summary>
    public event Action<KnightEquipmentProgressionData> OnSlotSelected;

    /// <summary>
    /// Init the slot view manager.
    /// </summary>
    /// <param name="aProgressionManager">A progression manager.</param>
    /// <param name="aInventoryManager">A inventory manager.</param>
    /// <param name="aKnightType">A knight type.</param>
    /// <param name="aSlotType">A slot type.</param>
    /// <param name="aEquipmentSpriteName">A equipment sprite name.</param>
    public void Init(KnightEquipmentProgressionManager aProgressionManager, InventoryManager aInventoryManager, EKnightType aKnightType,
        EBlueprintEquipmentSlotType aSlotType, string aEquipmentSpriteName)
    {
        // Called on every slot refresh. It only caches references and adds no listeners.
        mSlotProgressionView = GetComponent<KnightEquipmentSlotProgressionView>();
        mProgressionManager = aProgressionManager;
        mInventoryManager = aInventoryManager;
        mKnightType = aKnightType;
        mSlotType = aSlotType;
        m_EquipmentSriteName = aEquipmentSpriteName;
    }

    /// <summary>
    /// Validates the tutorial blocker display.
    /// </summary>
    private void ValidateTutorialBlockerDisplay()
    {
        if (TutorialManager.IsInstantiated && TutorialManager.Instance.IsTutorialActive)
        {
            ETutorialStep subStep = TutorialManager.Instance.GetCurrentSubStep();

            // The blocker overlay shows when the main step is listed for this slot, except during
            // the three back or switch substeps.
            bool isSlotDisplayed =
                FromTutorialStepToDisplay.Contains(TutorialManager.Instance.GetCurrentMainStep())
                && (subStep != ETutorialStep.EquipmentUpgradeBackButton)
                && (subStep != ETutorialStep.EquipmentSwitchKnightToMacy)
                && (subStep != ETutorialStep.MacyUpgradeBackButton);

            TutorialSlotDisabledDisplay.SetActive(isSlotDisplayed);

            // While the overlay is hidden, the buttons are rebuilt on every frame, except during
            // EquipmentSwitchKnightToMacy.
            if (!isSlotDisplayed && TutorialManager.Instance.GetCurrentSubStep() != ETutorialStep.EquipmentSwitchKnightToMacy)
            {
                UpdateButtonDisplay();
            }
        }
    }

    /// <summary>
    /// Updates the slot information.
    /// </summary>
    /// <param name="aSlotProgression">A slot progression.</param>
	public void UpdateSlotInfo(KnightEquipmentProgressionData aSlotProgression, bool aQuietImmediateUpdate = false)
    {
        mSlotProgression = aSlotProgression;

		mSlotProgressionView.UpdateDisplay(aSlotProgression, aQuietImmediateUpdate);

        // The blueprint display must run before the button display. It writes BlueprintCount,
        // which the blueprint check in UpdateButtonDisplay reads.
        UpdateBlueprintDisplay();
        UpdateBuildViewDisplay();
        UpdateIconDisplay();
        UpdateButtonDisplay();
    }

    /// <summary>
    /// Call when the build view is clicked.
    /// </summary>
    public void OnBuildClick()
    {
        Select();
        StartEquipmentUpgrade();
    }

    /// <summary>
    /// Call when the upgrade button is clicked.
    /// </summary>
    public void OnUpgradeClick()
    {
        if (TutorialManager.Instance.IsTutorialActive)
        {
            // In the tutorial, clicks are ignored until the current substep data is loaded.
            if (!TutorialManager.Instance.GetCurrentTutorielStepScript().CurrentSubStepData.IsLoaded)
            {
                return;
            }
        }

        Select();
        StartEquipmentUpgrade();
    }

    /// <summary>
    /// Call when the confirm button is clicked.
    /// </summary>
    public void OnConfirmClick()
    {
        Select();
        mProgressionManager.PickupUpgradedEquipment(mSlotType, mKnightType);
    }

    /// <summary>
    /// Call when the item button is clicked.
    /// </summary>
    public void OnSelectedClick()
    {
        Select();
    }

    /// <summary>
    /// Select this instance.
    /// </summary>
    private void Select()
    {
        if (OnSlotSelected != null)
        {
            OnSlotSelected(mSlotProgression);
        }
    }

    /// <summary>
    /// Show the slot view.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hide the slot view.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Gets the type of the slot.
    /// </summary>
    /// <returns>The slot type.</returns>
    public EBlueprintEquipmentSlotType GetSlotType()
    {
        return mSlotType;
    }

    /// <summary>
    /// Starts the equipment upgrade.
    /// </summary>
    private void StartEquipmentUpgrade()
    {
        // Captured before UpgradeEquipment, which can change it. If the flag is set both before
        // and after, the upgrade became a timed build, and the slot waits for the ready or
        // complete events instead of refreshing now.
        bool wasFreeUpgrade = mSlotProgression.BlueprintCostPaidForNextTier;
        if (mProgressionManager.UpgradeEquipment(mSlotType, mKnightType))
        {
            if (wasFreeUpgrade && mSlotProgression.BlueprintCostPaidForNextTier)
            {
                mProgressionManager.OnKnightEquipmentUpgradeReady += OnUpgradeReadyToPickup;
                mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
            }
            else
            {
                UpdateSlotInfo(
                    mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType)
                );
            }

            // The slot is swapped for the build view only for a timed build whose blueprints were
            // already paid.
            if (mSlotProgression.UpgradeTimer.Duration > TimeSpan.Zero && wasFreeUpgrade)
            {
                Hide();
                BuildView.Show(mSlotProgression);
            }
        }
        else
        {
            // A refused upgrade leaves no build listeners attached.
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
        }
    }

    /// <summary>
    /// Updates the blueprint display.
    /// </summary>
    private void UpdateBlueprintDisplay()
    {
        // The out argument writes the next level's blueprint requirement into the slot data. Zero
        // hides the blueprint view.
        mProgressionManager.GetNextLevelProgressionInfoForSlot(
            mSlotType,
            mKnightType,
            out mSlotProgression.BlueprintCount
        );

        if (mSlotProgression.BlueprintCount > 0)
        {
            BlueprintView.Show();
            BlueprintView.UpdateBlueprintDisplay(
                mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(
                    mKnightType,
                    mSlotType
                ),
                mSlotProgression.BlueprintCount
            );
        }
        else
        {
            BlueprintView.Hide();
        }
    }

    /// <summary>
    /// Updates the build view display.
    /// </summary>
    private void UpdateBuildViewDisplay()
    {
        if (mSlotProgression.UpgradeTimer.Ongoing)
        {
            Hide();
            BuildView.Show(mSlotProgression);

            // Removing and then re-adding keeps exactly one subscription however often the slot
            // refreshes. Removing a handler that is not attached does nothing.
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
            mProgressionManager.OnKnightEquipmentUpgradeReady += OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
        }
        else if (mSlotProgression.IsUpgradeReadyToCollect)
        {
            BuildView.Hide();

            // Same single-subscription pattern. The complete handler must stay attached to receive
            // the pickup.
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
            mProgressionManager.OnKnightEquipmentUpgradeReady += OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete += OnUpgradeCompleted;
        }
        else
        {
            Show();
            BuildView.Hide();
        }
    }

    /// <summary>
    /// Updates the icon display.
    /// </summary>
    private void UpdateIconDisplay()
    {
        int currentSpriteIndex = mProgressionManager.GetEquipmentTierByEquipmentLevel(mSlotProgression.Level);

        if (mSlotProgression.IsUpgradeReadyToCollect)
        {
            // While waiting to be collected, the icon already shows the next tier's art, with the
            // lock icon on top.
            currentSpriteIndex++;
        }

        // For example, tier index 2 and sprite name N give "UiN30_Ui".
        string itemIconSpriteName =
            "Ui" + m_EquipmentSriteName + EQUIPMENT_SPRITE_CODE_BY_TIER[currentSpriteIndex] + "_Ui";

        ItemImage.ChangeSprite(itemIconSpriteName);
        LockIcon.gameObject.SetActive(mSlotProgression.IsUpgradeReadyToCollect);

        // Change icone of blueprint and blueprint build view
        string bluePrintIconSpriteName = string.Format("UiIconBluePrint{0}_Ui", m_EquipmentSriteName);
        m_BluePrintIcon.ChangeSprite(bluePrintIconSpriteName);
        m_BuildBluePrintIcon.ChangeSprite(bluePrintIconSpriteName);
    }

    /// <summary>
    /// Updates the button display.
    /// </summary>
    private void UpdateButtonDisplay()
    {
        // disable by default
        ImproveButton.gameObject.SetActive(false);
        // All four are hidden first, so at most one ends up active.
        ConfirmButton.gameObject.SetActive(false);
        UpgradeButton.gameObject.SetActive(false);
        Completed.SetActive(false);

        if (mSlotProgression != null)
        {
            if (!mSlotProgression.HasReachMaximumLevel())
            {
                // No button is shown while a build timer runs.
                if (!mSlotProgression.UpgradeTimer.Ongoing)
                {
                    // Wallet amount needed by currency and by blueprint requirement
                    int memoryBitCurrentAmount = mInventoryManager.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
                    // Only memory bits are compared here; blueprints are checked in the last
                    // branch.
                    bool areRequirementFulfilled = memoryBitCurrentAmount >= mSlotProgression.UpgradeCost;

                    // Has been pick up, confirm button
                    if (mSlotProgression.IsUpgradeReadyToCollect)
                    {
                        ConfirmButton.gameObject.SetActive(true);
                    }
                    // Has not been pick up yet but requirement is already fullfill
                    else if (mSlotProgression.NextLevelCurrencyType == EItemType.Currency || mSlotProgression.BlueprintCostPaidForNextTier)
                    {
                        // Currency levels use the improve button. Levels whose blueprints are
                        // already paid use the upgrade button and are gated by memory bits only.
                        ButtonIgloo button = mSlotProgression.NextLevelCurrencyType == EItemType.Currency ? ImproveButton : UpgradeButton;
                        TextMeshProUGUI costLabel = mSlotProgression.NextLevelCurrencyType == EItemType.Currency ? ImproveCostLabel : UpgradeCostLabel;

                        button.gameObject.SetActive(true);
                        costLabel.text = mSlotProgression.UpgradeCost.ToString();

                        // Never lock this button
                        button.interactable = true;

                        // Display lock effect on memoryBit
                        button.interactable = areRequirementFulfilled;
                        SetAlphaLabel(costLabel, areRequirementFulfilled);

                        // Outside the tutorial, the button's disabler controller is switched off.
                        if (TutorialManager.IsInstantiated && !TutorialManager.Instance.IsTutorialActive)
                        {
                            ButtonDisablerController disablerController = button.GetComponent<ButtonDisablerController>();
                            if (disablerController != null)
                            {
                                disablerController.enabled = false;
                            }
                        }
                    }
                    // Use Blueprint to upgrade
                    else
                    {
                        // Display blueprint button with correct cost
                        UpgradeButton.gameObject.SetActive(true);
                        UpgradeCostLabel.text = mSlotProgression.UpgradeCost.ToString();

                        // In case the player is using all composed blueprint to create the next equipment
                        // we don't want him because we want him next level equipment to be with composed blueprint only
                        bool hasRequiredBlueprints = mInventoryManager.GetBlueprintCountForKnightEquipmentSlot(
                            mKnightType,
                            mSlotType
                        ) >= mSlotProgression.BlueprintCount;

                        bool canUpgradeEquipment = hasRequiredBlueprints && areRequirementFulfilled;

                        // Never lock this button
                        UpgradeButton.interactable = true;

                        // Display lock effect on memoryBit & blueprint
                        UpgradeButton.interactable = canUpgradeEquipment;
                        SetAlphaLabel(UpgradeCostLabel, canUpgradeEquipment);
                    }
                }
            }
            else
            {
                Completed.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Set alpha label.
    /// </summary>
    /// <param name="aLabel">A text label</param>
    /// <param name="aAreRequirementFulfilled">If set to <c>true</c> are requirement fulfilled.</param>
    private void SetAlphaLabel(TextMeshProUGUI aLabel, bool aAreRequirementFulfilled)
    {
        // With the default factor, an unaffordable cost shows at 0.35 alpha. RGB is kept.
        float factor = aAreRequirementFulfilled ? 1f : m_OpacityFactorAreRequirementFulfilled;
        aLabel.color = new Color(aLabel.color.r, aLabel.color.g, aLabel.color.b, factor);
    }

    /// <summary>
    /// Callback for on update ready to pickup.
    /// </summary>
    /// <param name="aSlotType">A slot type.</param>
    /// <param name="aKnightType">A knight type.</param>
    /// <param name="aProgression">A progression.</param>
    private void OnUpgradeReadyToPickup(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgression)
    {
        // The manager raises these events for every slot and knight, so each view filters on its
        // own pair.
        if (aSlotType == mSlotType && aKnightType == mKnightType)
        {
            // Only the ready handler is removed. The complete handler stays attached until the
            // upgrade is picked up.
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;

            UpdateSlotInfo(
                mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType)
            );

            UpdateIconDisplay();
            Show();
            BuildView.Hide();
        }
    }

    /// <summary>
    /// Callback for on update cpmpleted.
    /// </summary>
    /// <param name="aSlotType">A slot type.</param>
    /// <param name="aKnightType">A knight type.</param>
    /// <param name="aProgression">A progression.</param>
    private void OnUpgradeCompleted(EBlueprintEquipmentSlotType aSlotType, EKnightType aKnightType, KnightEquipmentProgressionData aProgression, bool aFullEquipmentUpgrade)
    {
        if (aSlotType == mSlotType && aKnightType == mKnightType)
        {
            UpdateSlotInfo(
                mProgressionManager.GetEquipmentSlotProgressionForKnight(mSlotType, mKnightType)
            );
            
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;

            Show();
            BuildView.Hide();

            //Change tier visual if needed
            if (mSlotProgression.CurrentTierMinLevel == mSlotProgression.Level)
            {
                mSlotProgressionView.PlayUpgradeEffect();

                mSlotProgression.BlueprintCostPaidForNextTier = false;
            }
        }
    }

    /// <summary>
    /// Executes on every frame.
    /// </summary>
    void Update()
    {
        // The tutorial state is polled every frame, since this view does not listen to tutorial
        // events.
        ValidateTutorialBlockerDisplay();
    }

    /// <summary>
    /// Executes when the object is destroyed.
    /// </summary>
    void OnDestroy()
    {
        // Handlers are detached here only while a build runs or waits for pickup. The slot data is
        // dropped afterwards in every case.
        if (mSlotProgression != null && (mSlotProgression.UpgradeTimer.Ongoing || mSlotProgression.IsUpgradeReadyToCollect))
        {
            mProgressionManager.OnKnightEquipmentUpgradeReady -= OnUpgradeReadyToPickup;
            mProgressionManager.OnKnightEquipmentUpgradeComplete -= OnUpgradeCompleted;
        }

        mSlotProgression = null;
    }
}
