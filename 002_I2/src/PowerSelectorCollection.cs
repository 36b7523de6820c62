/*
 * Drives the loadout screen where the player fills up to three power slots from a grid of unlocked
 * powers. Awake registers and loads the UI-only effect pools. InitInfos then picks the slot to
 * edit and syncs the slot icons with the inventory. After that, picking a power in the grid writes
 * it straight into the inventory at the chosen slot index. The confirm button is shown and enabled
 * only when the number of filled slots equals the number of active slots, and it is re-checked
 * every frame in Update. Confirming saves the game, and the save callback starts combat for the
 * stored mission and raises OnContinueClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class PowerSelectorCollection : PowerCollection
{
    /// <summary>
    /// Number of inventory indices that ValidatePowerSelection checks. SetupTutorialPowerIcon in
    /// the grid also uses it as the count of tutorial-guided powers.
    /// </summary>
    public static int MAX_SELECTED_POWER = 3;

    public List<PowerSelectorSlot> SelectedPowerIcon;
	public ButtonIgloo          ConfirmButton;
	public PowerSelectorGrid 	m_PowerGrid;
	public TMPro.TextMeshProUGUI m_PowerLabel;

	private MissionData		mFightData;
	/// <summary>
	/// Number of usable slots: the smaller of the unlocked power count and the number of slot
	/// icons.
	/// </summary>
	private int				m_ActiveSlots;
	/// <summary>
	/// Counts rising edges of the primary mouse button, reset to 0 by InitInfos.
	/// </summary>
	private int				m_ScreenTap;
	private bool 			m_ScreenPressed;
	private bool			m_IsUISpecificPoolLoaded;

	public 	event System.Action OnContinueClick;
    /// <summary>
    /// Inventory slot index that grid picks are written to. It is -1 until InitInfos or
    /// OnSelectNewPowerIndex sets it.
    /// </summary>
    private int mPowerIndexToChange = -1;

    void Awake()
	{
		// Pool sizes are 3 for the slot highlight effect, one per slot, and 1 each for the other
		// two effects. RemoveUISpecificPools in OnDestroy undoes this.
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 3);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.SCAN_CELEBRATION], 1);
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.RESCAN_STAR], 1);
		// Loading finishes through OnUISpecificPoolLoaded, which sets the flag that
		// WaitAndSetSelectedPower polls.
		MonoSingleton<FXManager>.Instance.LoadUISPecificPools(OnUISpecificPoolLoaded);
		
		DropDownChoicesNbPower[0].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetAllUnlockedReleasedPower().Count.ToString();
        SetChoicesNbPower();

        m_PowerLabel.text = I2.Loc.LocalizationManager.GetTermTranslation("Power/AllPowers", false);

        // Until the main tutorial step has been completed, the equipped powers are cleared so the
        // tutorial starts from empty slots.
        if (!MonoSingleton<TutorialManager>.Instance.IsSingleTutorialComplete(ETutorialStep.PowerSelectorMain))
        {
            MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();

            MonoSingleton<TutorialManager>.Instance.StartSingleTutorialStep(ETutorialStep.PowerSelectorMain);
        }
    }

	private void OnUISpecificPoolLoaded(PoolGroup aPoolGroup)
	{
		m_IsUISpecificPoolLoaded = true;
	}

    /// <summary>
    /// Writes the counts into the six current-choice labels, so the list needs at least six
    /// entries. Index 0 is every unlocked released power, and indices 1 to 5 are blue, green, red,
    /// white and yellow, the same order OnPowerCategoryPressed uses.
    /// </summary>
    public void SetChoicesNbPower()
    {
        m_DropDownListCurrentChoicesNbPower[0].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetAllUnlockedReleasedPower().Count.ToString();
        m_DropDownListCurrentChoicesNbPower[1].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.BLUE).Count.ToString();
        m_DropDownListCurrentChoicesNbPower[2].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.GREEN).Count.ToString();
        m_DropDownListCurrentChoicesNbPower[3].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.RED).Count.ToString();
        m_DropDownListCurrentChoicesNbPower[4].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.WHITE).Count.ToString();
        m_DropDownListCurrentChoicesNbPower[5].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.YELLOW).Count.ToString();
    }


    public override void InitInfos(object a_Infos)
    {
        // a_Infos must be an object[]. Its first element is the MissionData, or the slot index from
        // the slot overview, which leaves mFightData null.
        object[] data = (object[])a_Infos;
        mFightData = data[0] as MissionData;
	
		int lMaxPowerToSelect = SelectedPowerIcon.Count;
		
		// We don't want the info panel on start
        PowerInfoPanel.gameObject.SetActive(false);

		// Example: with 2 unlocked powers and 3 slot icons, 2 slots are active, so icons 0 and 1
		// are made available and icon 2 is not.
		m_ActiveSlots = Mathf.Min(ProgressionManager.PowerProgressionManager.UnlockedPowerCount, lMaxPowerToSelect);
        for (int i = 0; i < lMaxPowerToSelect; i++)
        {
			SelectedPowerIcon[i].SetAvailable(m_ActiveSlots > i);
        }

        ReadOnlyCollection<EPower> powersEquipped = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
        // Only the active slots are scanned, and the first empty one becomes the slot to edit.
        for (int i = 0, countI = Mathf.Min(m_ActiveSlots, powersEquipped.Count); i < countI; i++)
        {
            if (powersEquipped[i] == EPower.NONE)
            {
                mPowerIndexToChange = i;
                break;
            }
        }

		// If the scan found no empty active slot, slot 0 is edited, and its current power becomes
		// the grid's current selection.
		if(mPowerIndexToChange == -1)
		{
			mPowerIndexToChange = 0;
			mSelectedPower = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(mPowerIndexToChange);
		}

		// The slot highlight is deferred because SetSelectedPower plays a pooled UI effect. It
		// waits until the pools have loaded.
		StartCoroutine(WaitAndSetSelectedPower());
       (PowerGrid as PowerSelectorGrid).SetPowerToChange(mSelectedPower);

        // This loop runs over every slot icon, not just the active ones. Empty inventory indices
        // leave their icon unchanged.
        for (int i = 0; i < SelectedPowerIcon.Count; ++i)
        {
            EPower lPower = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(i);
            if (lPower != EPower.NONE)
                SelectedPowerIcon[i].SetPower(MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(i));
        }

		// The base call comes after mSelectedPower is set, so SetupInitialPower below sees the
		// chosen power.
		base.InitInfos(a_Infos);

		m_ScreenTap = 0;
		
		ConfirmButton.interactable = ValidatePowerSelection();
		ConfirmButton.gameObject.SetActive(ValidatePowerSelection());
    }

	private IEnumerator WaitAndSetSelectedPower()
	{
		while(!m_IsUISpecificPoolLoaded)
		{
			yield return null;
		}
		SelectedPowerIcon[mPowerIndexToChange].SetSelectedPower();
	}

	/// <summary>
	/// Highlights mSelectedPower in the grid and info panel, with -1 passed as the slot index. This
	/// happens only when PowerSelectorManager.PowerUnlocked is null and a power is chosen.
	/// </summary>
	protected override void SetupInitialPower()
	{
		if (PowerSelectorManager.PowerUnlocked == null)
		{
			if (mSelectedPower != EPower.NONE)
			{
				PowerGrid.SetPowerSelected(mSelectedPower);
				PowerInfoPanel.SetPower(mSelectedPower, -1);
			}                 
		}		
	}
	
	protected override void OnDestroy()
	{
		PowerGrid.OnPowerSelected -= OnPowerSelected;
		
        MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();

        base.OnDestroy();
	}
	
	protected override void OnPowerSelected(EPower aPower)
	{
        // The sprite reference of the power being replaced is released before the slot is given
        // the new one.
        if (mPowerIndexToChange > -1)
        {
            if (SelectedPowerIcon[mPowerIndexToChange].m_PowerIcon.Power != EPower.NONE)
            {
                MonoSingleton<SpriteResourcesManager>.Instance.DeleteReference("Powers/Icons/" + PowerUtil.GetPowerData(SelectedPowerIcon[mPowerIndexToChange].m_PowerIcon.Power).PowerNameID);
            }
            SelectedPowerIcon[mPowerIndexToChange].SetPower(aPower);
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(mPowerIndexToChange, aPower);
        }

		base.OnPowerSelected(aPower);

		ConfirmButton.interactable = ValidatePowerSelection();
		ConfirmButton.gameObject.SetActive(ValidatePowerSelection());
	}

	/// <summary>
	/// Counts non-empty entries among inventory indices 0 to 2 and compares that count with
	/// m_ActiveSlots. Example: 2 active slots with equipped [A, NONE, NONE] gives 1, not 2, so the
	/// result is false and confirm stays hidden.
	/// </summary>
	private bool ValidatePowerSelection()
	{
		int lCount = 0;
		for (int i = 0; i < MAX_SELECTED_POWER; i++)
		{
		    EPower lPower = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(i);
		    if (lPower != EPower.NONE)
            {
                ++lCount;
            }
        }

		return (lCount == m_ActiveSlots);
	}

	public override void OnPowerCategoryPressed(int aIndex)
	{
		base.OnPowerCategoryPressed(aIndex);
		
		// Index 0 lists every released power through PowerGrid. Indices 1 to 5 filter m_PowerGrid
		// by color. Any other index only runs the base handler and the drop-down close.
		switch(aIndex)
		{
			case 0:
				DropDownChoicesNbPower[0].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetAllUnlockedReleasedPower().Count.ToString();
				PowerGrid.DisplayAllPowers(PowerUtil.GetAllReleasedPower());
				break;
			case 1:
             
				DropDownChoicesNbPower[1].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.BLUE).Count.ToString();
				m_PowerGrid.DisplayPowerByColor(EPowerColor.BLUE, false);
				break;
			case 2:
                DropDownChoicesNbPower[2].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.GREEN).Count.ToString();
                m_PowerGrid.DisplayPowerByColor(EPowerColor.GREEN, false);
				break;
			case 3:
                DropDownChoicesNbPower[3].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.RED).Count.ToString();
                m_PowerGrid.DisplayPowerByColor(EPowerColor.RED, false);
				break;
			case 4:
                DropDownChoicesNbPower[4].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.WHITE).Count.ToString();
                m_PowerGrid.DisplayPowerByColor(EPowerColor.WHITE, false);
				break;
			case 5:
                DropDownChoicesNbPower[5].GetComponent<TMPro.TextMeshProUGUI>().text = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.YELLOW).Count.ToString();
                m_PowerGrid.DisplayPowerByColor(EPowerColor.YELLOW, false);
				break;
			default:
				break;
		}

		OnDropDownPressed();
	}

	/// <summary>
	/// Switches editing to slot aIndex. The old slot's highlight and effect are removed, only the
	/// arrow guide at aIndex is left shown, and the info panel is hidden. The grid is then pointed
	/// at the power already in the new slot. aIndex is used directly as an index into the slot
	/// icons and the inventory.
	/// </summary>
	public void OnSelectNewPowerIndex(int aIndex)
    {
        if (mPowerIndexToChange > -1)
        {
            SelectedPowerIcon[mPowerIndexToChange].UnSelectPower();
            for (int i = 0; i < PowerInfoPanel.ArrowGuides.Count; i++)
            {
                if(i == aIndex)
                {
                    PowerInfoPanel.ArrowGuides[i].SetActive(true);
                }
                else
                {
                    PowerInfoPanel.ArrowGuides[i].SetActive(false);
                }
            }
        }
        PowerInfoPanel.gameObject.SetActive(false);
        if (aIndex > -1)
        {
            (PowerGrid as PowerSelectorGrid).mPowerSelectionEnabled = true;
        }
        mPowerIndexToChange = aIndex;
        SelectedPowerIcon[mPowerIndexToChange].SetSelectedPower();
        
        mSelectedPower = MonoSingleton<InventoryManager>.Instance.GetPowerAtIndex(mPowerIndexToChange);
        
		PowerSelectorGrid lPowerGrid = PowerGrid as PowerSelectorGrid;
		lPowerGrid.SetPowerToChange(mSelectedPower);
        
        PowerInfoPanel.SetPower(mSelectedPower, aIndex);
		if (MonoSingleton<TutorialManager>.Instance.IsSingleTutorialActive(ETutorialStep.PowerSelectorMain))
		{
			// Dragging the power list is allowed only when at least 2 powers are equipped
			lPowerGrid.m_ScrollList.GetListComponent<IDragBehaviour>().Enabled = GetNumbersPowerSelectorWithPowerSelected() >= 2;
		}
    }

    /// <summary>
    /// Unlike ValidatePowerSelection, this counts non-empty entries over the whole equipped list,
    /// not just the first three indices.
    /// </summary>
    public int GetNumbersPowerSelectorWithPowerSelected()
    {
        int lNumber = 0;
        for(int i = 0; i < MonoSingleton<InventoryManager>.Instance.GetEquippedPowers().Count; i++)
        {
            if(MonoSingleton<InventoryManager>.Instance.GetEquippedPowers()[i] != EPower.NONE)
            {
                lNumber++;
            }
        }

        return lNumber;
    }

    /// <summary>
    /// PowerGridBackButton
    /// </summary>
	public void OnReturnToMissionBriefing()
    {
		MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(true);
	}

	/// <summary>
	/// Power confirm button
	/// </summary>
    public void OnClickOk()
	{
        if (mPowerIndexToChange > -1)
        {
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(mPowerIndexToChange, mSelectedPower);
        }

        if (MonoSingleton<TutorialManager>.Instance.IsSingleTutorialActive(ETutorialStep.PowerSelectorMain))
        {
            MonoSingleton<TutorialManager>.Instance.CompleteSingleTutorial(ETutorialStep.PowerSelectorMain);
        }

        MonoSingleton<SaveManager>.Instance.SaveGameData(OnSaveCompleted);



    }

	private void OnSaveCompleted()
	{
		TutorialManager lTutorialManager = MonoSingleton<TutorialManager>.Instance;
		MissionData lTutoMission = lTutorialManager.GetCurrentTutorialMission();
		// Combat is started for every mission except the current tutorial mission while a tutorial
		// is active. OnContinueClick is raised in both cases.
		if (lTutorialManager.IsTutorialActive && lTutoMission == mFightData)
		{

		}
		else
		{
			MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(mFightData);
		}

		if (OnContinueClick != null)
		{
			OnContinueClick();
		}
	}

	void Update()
	{
		// Confirm visibility is re-evaluated every frame, so inventory changes made outside
		// OnPowerSelected are still reflected.
		ConfirmButton.interactable = ValidatePowerSelection();
		ConfirmButton.gameObject.SetActive(ValidatePowerSelection());

		if (Input.GetMouseButton(0))
		{
			// Only the first frame of a press is counted. Example: held for frames 1 to 3,
			// released on frame 4 and pressed on frame 5 gives 2 taps.
			if(m_ScreenPressed == false)
			{
				m_ScreenTap = m_ScreenTap + 1;
				m_ScreenPressed = true;
			}
		}
		else
		{
			m_ScreenPressed = false;
		}
	}
}
