/*
 * Grid of powers for the loadout screen that shows only unlocked powers and keeps two marks per
 * power. One mark is for equipped powers and one for the power being edited. Both are kept in the
 * per-power scroll data as well as on the icon, because GetPowerIconById can return no icon.
 * SetPowerToChange and OnClickPower move the current mark between powers, and SetupAllPowersStates
 * marks the equipped powers after the base setup. While the main power-selector tutorial is
 * active, list dragging is turned off. Powers in the first visible columns also get tutorial
 * components, and only the three with the lowest collection IDs stay clickable for guided steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class PowerSelectorGrid : PowerGrid
{
	/// <summary>
	/// When false, OnClickPower ignores clicks entirely. The collection screen sets it back to true
	/// on a slot change.
	/// </summary>
	public bool mPowerSelectionEnabled = true;

	/// <summary>
	/// Collection IDs of every power in the grid, sorted ascending, so a power's position in the
	/// list is its rank.
	/// </summary>
	private List<int> m_TutorialSmallestCollectionIdPowers = new List<int>();

	public void SetPowerToChange(EPower aPowerToChange)
	{
        // The old current power is demoted to just equipped: it keeps its selected flag but loses
        // the current flag and its effect.
        if (mPowerSelected != EPower.NONE && m_ScrollPowerDataById.ContainsKey(mPowerSelected))
		{
			m_ScrollPowerDataById[mPowerSelected].m_IsSelected = true;
			m_ScrollPowerDataById[mPowerSelected].m_IsCurrentlySelected = false;
			
			PowerIcon lCurrentlySelectedIcon = GetPowerIconById(mPowerSelected);
			if(lCurrentlySelectedIcon != null)
			{
				lCurrentlySelectedIcon.SetIsSelected();
				lCurrentlySelectedIcon.DisableSelectedFX();
			}
		}
		
		mPowerSelected = aPowerToChange;

		// Data flags are set independently of the icon so the state is kept when no icon is
		// returned.
		if(m_ScrollPowerDataById.ContainsKey(mPowerSelected))
		{
			m_ScrollPowerDataById[mPowerSelected].m_IsSelected = true;
			m_ScrollPowerDataById[mPowerSelected].m_IsCurrentlySelected = true;
		}
		
		PowerIcon lPowerIconClicked = GetPowerIconById(mPowerSelected);
		if(lPowerIconClicked != null)
		{
			lPowerIconClicked.SetIsCurrentlySelected();
		}
	}

	/// <summary>
	/// Only the power loading is started here. The base Start is not called.
	/// </summary>
	protected override void Start()
	{
		StartCoroutine(LoadPowers());
	}

	protected override IEnumerator LoadPowers()
	{
		yield return StartCoroutine(base.LoadPowers());
	}

	protected override void SetupAllPowersStates()
    {
		// Built before the base setup runs, so the ranks exist when tutorial icons are set up.
		CreateTutorialSmallestCollectionIdPowers();
        
        base.SetupAllPowersStates();
        foreach (KeyValuePair<EPowerColor, List<EPower>> lColorPowerList in mPowerIdsByColor)
        {
            foreach (EPower lPowerId in lColorPowerList.Value)
            {
				if (MonoSingleton<TutorialManager>.Instance.IsSingleTutorialActive(ETutorialStep.PowerSelectorMain))
				{
					// Disable dragging of the power list
					m_ScrollList.GetListComponent<IDragBehaviour>().Enabled = false;

					// Only powers whose column index is below the list's MaxDisplayCount get
					// tutorial components.
					int lPowerColumnIndex = GetPowerColumnIndex(lPowerId);
					if(lPowerColumnIndex < m_ScrollList.GetComponent<VirtualScrollListConfig>().MaxDisplayCount)
					{
						StartCoroutine(SetupTutorialPowerIcon(lPowerId));
					}
					
				}
            }
        }
        // After the base has reset the states, every equipped power present in the grid is flagged
        // as selected. Equipped entries with no grid data only log a warning.
        for (int i = 0; i < MonoSingleton<InventoryManager>.Instance.GetEquippedPowers().Count; i++)
        {
            if (m_ScrollPowerDataById.ContainsKey(MonoSingleton<InventoryManager>.Instance.GetEquippedPowers()[i]))
            {
                (m_ScrollPowerDataById[MonoSingleton<InventoryManager>.Instance.GetEquippedPowers()[i]]).m_IsSelected = true;
            }
			else
			{
				Debug.LogWarning("PowerSelectorGrid::SetupAllPowersStates. m_ScrollPowerDataById does not contain key. InventoryManager.Instance.GetEquippedPowers()[i]: " + MonoSingleton<InventoryManager>.Instance.GetEquippedPowers()[i]);
			}
        }
    }

	/// <summary>
	/// Powers that are not equipped get no marks here. An equipped power is also marked current
	/// when it equals mPowerSelected.
	/// </summary>
	protected override void SelectDefaultPower(EPower aPower)
    {
        if (MonoSingleton<InventoryManager>.Instance.IsPowerEquipped(aPower))
        {
            PowerIcon powerButton = GetPowerIconById(aPower);
            if (powerButton != null)
            {
                (m_ScrollPowerDataById[aPower]).m_IsSelected = true;
                powerButton.SetIsSelected();

                if (mPowerSelected == aPower)
                {
                    (m_ScrollPowerDataById[aPower]).m_IsCurrentlySelected = true;
                    powerButton.SetIsCurrentlySelected();
                }
            }
		}
    }

    public override void OnClickPower(EPower aPowerClicked)
    {
		// Saved before the base click handler, which may change mPowerSelected, so the old power
		// can be restored afterwards.
		EPower lPreviousUnlocked = mPowerSelected;

		if(mPowerSelectionEnabled)
		{
	        base.OnClickPower(aPowerClicked);

	        // First clears every mark on the previous power and unlocks it.
	        if (lPreviousUnlocked != EPower.NONE && m_ScrollPowerDataById.ContainsKey(lPreviousUnlocked))
	        {
	            (m_ScrollPowerDataById[lPreviousUnlocked]).m_IsSelected = false;
	            (m_ScrollPowerDataById[lPreviousUnlocked]).m_IsCurrentlySelected = false;
				m_ScrollPowerDataById[lPreviousUnlocked].m_IsLocked = false;

                PowerIcon powerButton = GetPowerIconById(lPreviousUnlocked);
                if (powerButton != null)
                {
                    powerButton.SetIsAvailable();
               }
            }

            PowerIcon powerButtonClicked = GetPowerIconById(aPowerClicked);
            if (powerButtonClicked != null)
            {
                powerButtonClicked.SetIsCurrentlySelected();
            }

            // Then puts its marks back if it is still equipped or still current. Example: A is
            // equipped and current, and B is clicked. A is reset to available, then flagged
            // selected again because it is still equipped.
            if (lPreviousUnlocked != EPower.NONE && m_ScrollPowerDataById.ContainsKey(lPreviousUnlocked))
            {
                if (MonoSingleton<InventoryManager>.Instance.IsPowerEquipped(lPreviousUnlocked) || mPowerSelected == lPreviousUnlocked)
                {
                    PowerIcon powerButton = GetPowerIconById(lPreviousUnlocked);
                    if (powerButton != null)
                    {
                        (m_ScrollPowerDataById[lPreviousUnlocked]).m_IsSelected = true;
                        powerButton.SetIsSelected();

                        if (mPowerSelected == lPreviousUnlocked)
                        {
                            (m_ScrollPowerDataById[lPreviousUnlocked]).m_IsCurrentlySelected = true;
                            powerButton.SetIsCurrentlySelected();
                        }
                    }
                }
            }
		}
    }

    protected override void SetupPowerIconState(EPower aPower)
    {
        // A power with no grid data has no state to reset.
        if (!m_ScrollPowerDataById.ContainsKey(aPower))
        {
            return;
        }

        PowerIcon powerButton = GetPowerIconById(aPower);

        PowerProgressionManager lPowerProgressionManager = ProgressionManager.PowerProgressionManager;

        // Powers missing from the progression manager's unlocked list are flagged locked. All
        // others are reset to available.
        if (!(lPowerProgressionManager.UnlockedPower.Contains(aPower)))
        {
            (m_ScrollPowerDataById[aPower]).m_IsLocked = true;
            if (powerButton != null)
            {
                powerButton.SetIsLocked(false);
            }

        }
        else
        {
            (m_ScrollPowerDataById[aPower]).SetIsAvailable();
            if (powerButton != null)
            {
                powerButton.SetIsAvailable();
            }
        }
    }

	private void CreateTutorialSmallestCollectionIdPowers()
	{
		m_TutorialSmallestCollectionIdPowers.Clear();
		foreach (KeyValuePair<EPower, ScrollPowerData> lPowerData in m_ScrollPowerDataById)
		{
			m_TutorialSmallestCollectionIdPowers.Add(PowerUtil.GetPowerData(lPowerData.Key).CollectionID);
		}

		m_TutorialSmallestCollectionIdPowers.Sort((int p1, int p2) => p1.CompareTo(p2));
	}

	/// <summary>
	/// True for the three lowest-ranked IDs. IndexOf returns -1 for an unknown ID, which also
	/// passes.
	/// </summary>
	private bool IsTutorialSmallCollectionId(int aPowerCollectionId)
	{
		return m_TutorialSmallestCollectionIdPowers.IndexOf(aPowerCollectionId) < 3;
	}

	private IEnumerator SetupTutorialPowerIcon(EPower aPower)
	{
		PowerIcon powerIcon = GetPowerIconById(aPower);

		// Waits one frame at a time until the grid returns an icon for this power.
		while (powerIcon == null)
		{
			powerIcon = GetPowerIconById(aPower);
			yield return null;
			Debug.LogWarning("We need to wait that tihs power is Unpooled / put this info in his data!");
		}

		// Both disabler components are added to every tutorial icon. Only the step list given to
		// the button disabler differs by rank.
		powerIcon.gameObject.AddComponent<TutorialPowerIconDisablerController>();
		TutorialButtonDisabler iconButtonDisabler = powerIcon.gameObject.AddComponent<TutorialButtonDisabler>();
		if (iconButtonDisabler.TutorialStepToDisableList == null)
		{
			iconButtonDisabler.TutorialStepToDisableList = new List<ETutorialStep>();
		}

		int lPowerCollectionId = PowerUtil.GetPowerData(aPower).CollectionID;

		int lIndex = m_TutorialSmallestCollectionIdPowers.IndexOf(lPowerCollectionId);
		// Ranks 0 to 2 get a tutorial step button whose step the tutorial manager chooses by rank.
		// It uses the collection screen's first camera, and the manager fills in the steps during
		// which this icon is disabled.
		if(lIndex < PowerSelectorCollection.MAX_SELECTED_POWER)
		{
			TutorialStepButton lTutorialButton = powerIcon.PowerButton.gameObject.AddComponent<TutorialStepButton>();
			lTutorialButton.TutorialStep = MonoSingleton<TutorialManager>.Instance.GetSelectPowerButtonClickTutorialStepByUnlockedPowerIndex(lIndex);
			lTutorialButton.UICamera = FrimaEngine.ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.PowerSelectorCollection].m_Screen).m_ScreenCameras[0];
			MonoSingleton<TutorialManager>.Instance.SetSelectPowerButtonClickDisabledTutorialStepByUnlockedPowerIndex(lIndex, ref iconButtonDisabler.TutorialStepToDisableList);
		}
		else
		{
			// Every other icon is disabled for the whole main step and the four click steps.
			iconButtonDisabler.TutorialStepToDisableList.Add(ETutorialStep.PowerSelectorMain);
			iconButtonDisabler.TutorialStepToDisableList.Add(ETutorialStep.PowerSelectorClickFirstPower);
			iconButtonDisabler.TutorialStepToDisableList.Add(ETutorialStep.PowerSelectorClickSecondSlot);
			iconButtonDisabler.TutorialStepToDisableList.Add(ETutorialStep.PowerSelectorClickSecondPower);
			iconButtonDisabler.TutorialStepToDisableList.Add(ETutorialStep.PowerSelectorClickThirdSlot);
		}
	}

	protected override bool NeedToSkipPower(EPower aPower)
	{
		PowerProgressionManager lPowerProgressionManager = ProgressionManager.PowerProgressionManager;

		// Power not unlocked, skip it
		if (lPowerProgressionManager.IsPowerUnlocked(aPower) == false)
		{
			return true;
		}

		return base.NeedToSkipPower(aPower);
	}
}
