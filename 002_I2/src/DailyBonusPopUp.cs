/*
 * Runs the daily bonus popup as a three-step cycle stored on the progression manager: choose a
 * chest, wait on a persistent timer, then pick up the reward. Each setter for that shared state
 * saves game data at once, so the step, chosen chest, timer and tutorial flag survive a restart
 * and Awake can resume the right step. Clicking a chest in the choose step hides the others,
 * starts the timer and polls it each frame until the step becomes pickup. Clicking during pickup
 * grants real loot and plays a timed reveal of the other chests with fake loot before respawning
 * all of them.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class DailyBonusPopup : UIScreen
{
	public RData m_DailyBonusDataRData;

	public TextMeshProUGUI m_Description;

	public List<DailyBonusChest> m_DailyBonusChest = new List<DailyBonusChest>();

	/// <summary>
	/// Besides saving, the setter refreshes the description text to match the new step.
	/// </summary>
	private EDailyBonusStep CurrentStep
	{
		get{return MonoSingleton<ProgressionManager>.Instance.m_DailyBonusStep;}
		set
		{
			MonoSingleton<ProgressionManager>.Instance.m_DailyBonusStep = value;
			MonoSingleton<SaveManager>.Instance.SaveGameData(null);
			DisplayDescription();
		}
	}

	private int ChoosedChest
	{
		get{return MonoSingleton<ProgressionManager>.Instance.m_DailyBonusChoosedChest;}
		set
		{
			MonoSingleton<ProgressionManager>.Instance.m_DailyBonusChoosedChest = value;
			MonoSingleton<SaveManager>.Instance.SaveGameData(null);
		}
	}

	private PersistentTimer DailyBonusTimer
	{
		get{return MonoSingleton<ProgressionManager>.Instance.m_DailyBonusTimer;}
		set
		{
			MonoSingleton<ProgressionManager>.Instance.m_DailyBonusTimer = value;
			MonoSingleton<SaveManager>.Instance.SaveGameData(null);
		}
	}

    private bool DailyBonusTutorialDone
    {
        get { return MonoSingleton<ProgressionManager>.Instance.m_DailyBonusTutorialDone; }
        set
        {
            MonoSingleton<ProgressionManager>.Instance.m_DailyBonusTutorialDone = value;
            MonoSingleton<SaveManager>.Instance.SaveGameData(null);
        }
    }

    private bool m_UpdatePickupActive;

    private DialogPopup mDialogPopup;

	private DailyBonusData m_DailyBonusData;

	#region Show

	private void Awake()
	{
		// The data asset is resolved before InitBonusStep, because the tutorial dialog reads its
		// lines.
		m_DailyBonusData = m_DailyBonusDataRData.target as DailyBonusData;

        InitBonusStep();
	}

    public override void InitInfos(object a_Infos)
    {
        
    }

    #endregion

    private void InitBonusStep()
	{
		for(int i = 0;i < m_DailyBonusChest.Count;++i)
		{
			// Each chest is told whether it is the saved chosen one, so a resumed wait or pickup
			// shows only that chest.
			m_DailyBonusChest[i].InitChest(ChoosedChest == i,CurrentStep);
		}

		switch(CurrentStep)
		{
			case EDailyBonusStep.STEP_CHOOSE:
                
                if(!DailyBonusTutorialDone)
                {
                    ShowDialog(0);
                }

				break;

			case EDailyBonusStep.STEP_WAIT:
				
				// Resuming in the wait step restarts polling; the pickup step needs none since its
				// timer already finished.
				StartCoroutine(UpdateWaitTime());
				break;

			case EDailyBonusStep.STEP_PICKUP:
				
				break;
		}

		DisplayDescription();
	}
        
    private void ShowDialog(int aDialogIndex)
    {
        DialogManager lDialogManager = MonoSingleton<DialogManager>.Instance;
        List<DialogTextData> lDialogTextDatas = new List<DialogTextData>();
        // Dialog index 0 is used in the choose step, 1 after choosing and 2 at pickup, so the
        // asset's list needs at least three entries.
        lDialogTextDatas.Add(m_DailyBonusData.m_DailyBonusDialog[aDialogIndex]);
        lDialogManager.ShowDialog(lDialogTextDatas,OnDialogDone,null,true,EDialogDirection.Left);
    }

    private void OnDialogDone()
    {
        MonoSingleton<DialogManager>.Instance.HideDialog();
    }

	private void DisplayDescription()
	{
		switch(CurrentStep)
		{
			case EDailyBonusStep.STEP_CHOOSE:
				m_Description.text = I2.Loc.LocalizationManager.GetTermTranslation("DailyBonus/Description01", false);
				break;

			case EDailyBonusStep.STEP_PICKUP:
				m_Description.text = I2.Loc.LocalizationManager.GetTermTranslation("DailyBonus/Description02", false);
				break;

			case EDailyBonusStep.STEP_WAIT:
				m_Description.text = I2.Loc.LocalizationManager.GetTermTranslation("DailyBonus/Description03", false);
				break;
		}
	}

	private IEnumerator UpdateWaitTime()
	{
		while(!DailyBonusTimer.IsComplete)
		{
			m_DailyBonusChest[ChoosedChest].DisplayWaitTime(DailyBonusTimer.RemainingTime);
			yield return null;
		}
		// Once the timer completes, the step setter saves and switches the description to the
		// pickup text.
		DailyBonusTimer.Complete();

		m_DailyBonusChest[ChoosedChest].SetTimerActive(false);
		CurrentStep = EDailyBonusStep.STEP_PICKUP;
	}

	/// <summary>
	/// Plays one-second beats: pickup effect, real reward, respawn of the other chests, their fake
	/// rewards, spawn-out of every chest, respawn of every chest. The step is already back to
	/// choose, so the flag keeps ClickChest from starting a new choice mid-reveal.
	/// </summary>
	private IEnumerator UpdatePickup(EItemType aItemType,int aAmount)
	{
		m_UpdatePickupActive = true;

		m_DailyBonusChest[ChoosedChest].PickupChest();

		yield return new WaitForSeconds(1);

		m_DailyBonusChest[ChoosedChest].ShowReward(aItemType,aAmount);

		yield return new WaitForSeconds(1);

		for(int i = 0;i < m_DailyBonusChest.Count;++i)
		{
			if(i != ChoosedChest)
			{
				m_DailyBonusChest[i].Spawn();
			}
		}

		yield return new WaitForSeconds(1);

		for(int i = 0;i < m_DailyBonusChest.Count;++i)
		{
			if(i != ChoosedChest)
			{
				// Each other chest gets its own fake roll, so their shown rewards can differ.
				DailyBonusLoot fakeLootGiven = m_DailyBonusData.GetFakeLoot();
				m_DailyBonusChest[i].ShowReward(fakeLootGiven.m_ItemType,fakeLootGiven.m_QuantityGiven);
			}
		}

		yield return new WaitForSeconds(1);

		for(int i = 0;i < m_DailyBonusChest.Count;++i)
		{
			m_DailyBonusChest[i].SpawnOut();
			m_DailyBonusChest[i].HideReward();
		}

		yield return new WaitForSeconds(1);

		for(int i = 0;i < m_DailyBonusChest.Count;++i)
		{
			m_DailyBonusChest[i].Spawn();
		}

		yield return new WaitForSeconds(1);
		m_UpdatePickupActive = false;
	}

    #region ButtonAction_Callbacks

	public void ClickChest(int aChestID)
	{
        if (CurrentStep == EDailyBonusStep.STEP_CHOOSE && m_UpdatePickupActive == false)
		{
			if(!MonoSingleton<ProgressionManager>.Instance.m_DailyBonusTutorialDone)
			{
                ShowDialog(1);
			}

			for(int i = 0;i < m_DailyBonusChest.Count;++i)
			{
				if(i != aChestID)
				{
					m_DailyBonusChest[i].SpawnOut();
				}
			}

			// The chosen index is saved before polling starts, because UpdateWaitTime indexes
			// chests with it.
			ChoosedChest = aChestID;
			DailyBonusTimer.Start(m_DailyBonusData.DailyBonusWaitTime);
			CurrentStep = EDailyBonusStep.STEP_WAIT;

			// The world map HUD is notified only if that screen currently exists.
			WorldMapHUD lWorldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.WorldMapHUD).m_Screen) as WorldMapHUD;
			if(lWorldMapHUD != null)
			{
				lWorldMapHUD.DailyBonusChestChosen();
			}

			StartCoroutine(UpdateWaitTime());
		}
		else if(CurrentStep == EDailyBonusStep.STEP_PICKUP)
		{
            if(!DailyBonusTutorialDone)
            {
                ShowDialog(2);
                DailyBonusTutorialDone = true;
            }

            // The reward is granted before the step returns to choose, and that step setter saves
            // game data.
            DailyBonusLoot lRealLootGiven = m_DailyBonusData.GiveRealLoot();

			CurrentStep = EDailyBonusStep.STEP_CHOOSE;
            StartCoroutine(UpdatePickup(lRealLootGiven.m_ItemType, lRealLootGiven.m_QuantityGiven));

        }
	}

	public void ClickClose()
	{
		MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);
	}

	public void ClickScanPower()
	{
		// Leaves the popup by switching to the ShieldScanner scene.
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ShieldScanner, true, null, true, false, true);
	}

    #endregion
}
