/*
 * Defines one configurable battle tutorial substep: which event starts it, which event ends it,
 * and what it does to the battle while it runs. Begin and Complete can each be delayed by a number
 * of seconds. Beginning runs an optional action, may pause enemy spawning and the battle, and may
 * start a battle event. Completing can resume the battle. When an end trigger is set, dialog
 * completion and button clicks only hide the tutorial UI, leaving completion to that event.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BattleTutorialSubStep : ScreenTutorialStep
{
	public enum ActionOnBegin
	{
		None,
		HealKnights,
		ChargePowers,
        ShowChargeAttackTutorial,
        ShowSwitchKnightTutorial,
        ShowMarkerOnSpawnedChest
	}

	public enum StartTrigger
	{
		OnknightReadyForBattle,
		EnemyWaveSpawn,
		EnemyWaveCompleted,
		ReachNewBattleZone,
		ScriptedAnimSequence,
		ChestOpened,
		CombatWin,
		OnFigthDoneOnTile,
        ChestSpawned
	}

	public enum EndTrigger
	{
		None,
		OnknightReadyForBattle,
		EnemyWaveSpawn,
		EnemyWaveCompleted,
		ReachNewBattleZone,
		ScriptedAnimSequence,
		ChestOpened,
		CombatWin,
		OnBattleEventCompleted
	}

	//Set if we need to pause the battle at the begin of the step
	public bool m_PauseBattle = true;
	public bool m_PauseEnemySpawn;

	//If we pause we need to know if we should resume after this step complete
	public bool m_ResumeBattleUponCompletion = true;
	public bool m_KeepPauseButtonDisabled = true;

	public StartTrigger m_StartTriggerType;
	/// <summary>
	/// -1 means no wave; compared with the wave index from spawn events.
	/// </summary>
	public int m_WaveIndex = -1;
	public int m_BattleZoneTileIndex = -1;
	public int m_ChestTileIndex = -1;
	public EndTrigger m_CompleteOnEvent;
	public ActionOnBegin m_ActionOnBegin;

	public float m_StartDelay;
	public float m_CompletionDelay;

    /// <summary>
    /// Only values above 0 are written to the combat mission data; 0 leaves it unchanged.
    /// </summary>
    public float m_OverrideBluprintWinChance;

    public RData m_BattleEvent;


    public override void Begin(bool aReset = false)
	{
		// A start delay of 0 or less begins synchronously in this call.
		if (m_StartDelay > 0)
		{
			CoroutineManager.Instance.StartCoroutine(DoBeginCoroutine());
		}
		else
		{
			DoBegin();
		}
	}

	protected virtual void DoBegin()
	{
		// Do Action
		DoActionOnBegin();

		// Depending on the case
		if (m_PauseEnemySpawn)
		{
			MonoSingleton<EnemySpawnManager>.Instance.PauseEnemySpawning();
		}

		if (m_PauseBattle)
		{
			CoroutineManager.Instance.StartCoroutine(PauseBattle());
		}

		// The battle event runs only if its completion is what ends this substep.
		if (m_BattleEvent != null
			&& m_CompleteOnEvent == EndTrigger.OnBattleEventCompleted)
		{
			MonoSingleton<CombatManager>.Instance.RunBattleEvent(m_BattleEvent);
		}

        if(m_OverrideBluprintWinChance > 0)
        {
            MonoSingleton<CombatManager>.Instance.MissionData.m_OverrideBlueprintWinChance = m_OverrideBluprintWinChance;
        }

		base.Begin();
	}

	private IEnumerator DoBeginCoroutine()
	{
		yield return new WaitForSeconds(m_StartDelay);
		DoBegin();
	}

	private void DoActionOnBegin()
	{
		switch (m_ActionOnBegin)
		{
			case (ActionOnBegin.HealKnights):
				List<KnightController> healthyKnightsList = MonoSingleton<CombatManager>.Instance.GetKnightList();

				// Heals each knight returned by GetKnightList by the same fixed amount.
				foreach (KnightController knight in healthyKnightsList)
					knight.Heal(214748364);

				break;

			case (ActionOnBegin.ChargePowers):
				MonoSingleton<PowerActivationManager>.Instance.ChargePower(int.MaxValue);
				break;
            case (ActionOnBegin.ShowChargeAttackTutorial):
                ShowChargeAttackInstructions();
                break;
            
            // Needs a spawned chest (LastChestSpawned not null), which the ChestSpawned start
            // trigger provides; the marker hides when any chest is opened.
            case (ActionOnBegin.ShowMarkerOnSpawnedChest):
                LootChest chest = MonoSingleton<EnemySpawnManager>.Instance.LastChestSpawned;
                MonoSingleton<TutorialManager>.Instance.ShowTutorialArrow(chest.gameObject.transform, Camera.main, TutorialArrowScreen.ArrowOrientation.Down, 120f);       
                MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened += OnChestOpened;
                break;

            case (ActionOnBegin.ShowSwitchKnightTutorial):
                MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.SwitchKnightTutorial, null);
                // Both completion and fight unload hide the widget; HideSwitchKnightScreen removes
                // both hooks, so it hides only once.
                OnTutorialStepCompleted += HideSwitchKnightScreen;
                MonoSingleton<CombatTransitionManager>.Instance.OnUnloadFight += HideSwitchKnightScreen;
                break;

		}
	}

	void ShowChargeAttackInstructions()
	{
		if(MonoSingleton<ProgressionManager>.Instance.IsChargeAttackUnlocked)
		{
            // When charge attack is already unlocked the substep completes at once, and since
            // m_PauseBattle stays false on this instance, later runs of DoBegin skip the pause.
            m_PauseBattle = false;
			Complete();
		}
		else
		{
			MonoSingleton<PopupManagerGame>.Instance.ShowChargeAttackTutorialPopup(OnChargeAttackTutorialPopupClose);
		}
	}

	void HideSwitchKnightScreen()
	{
        MonoSingleton<CombatTransitionManager>.Instance.OnUnloadFight -= HideSwitchKnightScreen;
        OnTutorialStepCompleted -= HideSwitchKnightScreen;
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.SwitchKnightTutorial);
	}

    protected void OnChestOpened(int aTileIndex)
    {
        MonoSingleton<EnemySpawnManager>.Instance.OnChestOpened -= OnChestOpened;
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
    }

	protected override void OnDialogCompleted()
	{
		// Without an end trigger, the base dialog completion ends the substep; with one, the
		// dialog may only arm the button trigger.
		if (m_CompleteOnEvent == EndTrigger.None)
		{
			base.OnDialogCompleted();
		}
		else if (m_WaitButtonClick && m_ShowButtonMarkerAtEndOfDialog && m_ScreenInfo != null && m_ScreenInfo.Screen != EScreen.TutorialArrow)
		{
			CoroutineManager.Instance.StartCoroutine(SetupButtonTrigger());
		}

        // Runs on both branches, so the battle resumes when the dialog ends even while the end
        // event is still pending.
        if (m_ResumeBattleUponCompletion)
        {
            ResumeBattle();
        }

	}

	public override void Complete()
	{
		Debug.Log("Completing tutorial step " + GetCurrentSubStep().ToString());
		// A delay of 0 or less completes synchronously; resuming happens in DoCompletion, before
		// the base completes.
		if (m_CompletionDelay > 0)
		{
			CoroutineManager.Instance.StartCoroutine(CompleteCoroutine());
		}
		else
		{
			DoCompletion();
		}
	}

	protected void DoCompletion()
	{
		if (m_ResumeBattleUponCompletion)
		{
			ResumeBattle();
		}

		base.Complete();
	}

	protected IEnumerator CompleteCoroutine()
	{
		yield return new WaitForSeconds(m_CompletionDelay);
		DoCompletion();
	}

	protected void OnChargeAttackTutorialPopupClose()
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockChargeAttack();
		Complete();
	}

	protected IEnumerator PauseBattle()
	{
		// The pause is applied after two end-of-frame waits, not within DoBegin's frame.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		MonoSingleton<CombatManager>.Instance.PauseBattle(m_PauseEnemySpawn);
	}

	protected void ResumeBattle()
	{
		MonoSingleton<CombatManager>.Instance.ResumeBattle();
	}

	protected override void OnTutorialButtonClick()
	{
		// The base click handling is used only without an end trigger or for the switch-knight
		// tutorial; otherwise the click just hides the marker and dialog, and the end event
		// completes the substep.
		if (m_CompleteOnEvent == EndTrigger.None || m_ActionOnBegin == ActionOnBegin.ShowSwitchKnightTutorial)
		{
			base.OnTutorialButtonClick();
		}
		else
		{
			mTutorialButton.onClick.RemoveListener(mTutorialButtonListener);
			MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
			MonoSingleton<DialogManager>.Instance.HideDialog();
		}
	}
}
