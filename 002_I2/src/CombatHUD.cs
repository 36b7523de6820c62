/*
 * Runs the in-combat HUD: knight and boss life bars, loot counter, arena banner and pause flow.
 * Start subscribes to combat and spawn manager events, which drive most of the rest. Knight
 * switching starts disabled and is enabled after the intro when the party has more than one
 * knight. It is disabled on each new battle zone and re-enabled when a fight ends. The boss panel
 * replaces the arena and loot panels until the tracked boss dies, and the back key or losing focus
 * pauses the game.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CombatHUD : UIScreen
{
	/// <summary>
	/// The back button is ignored while the tutorial step index equals this value.
	/// </summary>
	private const int TUTORIAL_STEP_TO_BLOCK = 2;

	public KnightLifeBar CurrentKnightLifeBar;

	public BossLifeBar CurrentBossLifeBar;

	public GameObject m_AreanaObject;

	public GameObject m_LootObject;

	public GameObject m_BossObject;

	public LootCounter CurrencyCounter;

	public CombatPowerHUD PowerHUD;

	public WeeklyBossScore m_WeeklyBossScore;

	public UITweener m_ArenaCounterTweener;

	public TextMeshProUGUI ArenaCounter;

	public TextMeshProUGUI ArenaTotalCounter;

	public ButtonIgloo PauseButton;

	public GameObject m_FXTeamKnight;

	private Animator m_LootAnimator;

	private Animator m_BossAnimator;

	private Animator m_AreanaAnimator;

	/// <summary>
	/// Set from boss display until that boss dies; it blocks a second DisplayBossHUD and keeps the
	/// arena banner from returning mid boss fight.
	/// </summary>
	private bool m_IsDisplayingBoss;

	/// <summary>
	/// Maps each knight's type to the life bar showing it, updated on spawn and on switch.
	/// </summary>
	private Dictionary<EKnightType, KnightLifeBar> mKnightTypeBySlot;

	private void Awake()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackClicked;
		MonoSingleton<FXManager>.Instance.AddUISpecificPool(FXToRDataMapper.Value[EFX.UI_POWER_ACTIVE], 3);
		MonoSingleton<FXManager>.Instance.LoadUISPecificPools(null);
	}

	private void Start()
	{
		CurrencyCounter.SetLoot(0);
		mKnightTypeBySlot = new Dictionary<EKnightType, KnightLifeBar>();
		MonoSingleton<CombatManager>.Instance.OnKnightSpawn += OnKnightRegistered;
		MonoSingleton<CombatManager>.Instance.KnightSwitched += OnKnightSwitched;
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted += IntroCompleted;
		MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone += OnReachNewBattleZone;
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
		m_AreanaAnimator = m_AreanaObject.GetComponent<Animator>();
		m_LootAnimator = m_LootObject.GetComponent<Animator>();
		m_BossAnimator = m_BossObject.GetComponent<Animator>();
		SetKnightsSwitchable(false);
	}

	private void IntroCompleted()
	{
		// The handler removes itself, so it runs only for the first intro completion.
		MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= IntroCompleted;
		// With a single knight, the reserve slot is removed instead of enabling switching.
		if (MonoSingleton<ProgressionManager>.Instance.GetPartyCount() <= 1)
		{
			CurrentKnightLifeBar.RemoveReserveKnight();
		}
		else
		{
			SetKnightsSwitchable(true);
		}
	}

	public void AddLoot(int aLootToAdd)
	{
		CurrencyCounter.AddLoot(aLootToAdd);
	}

	public void PauseGame(bool aUsePauseScreen)
	{
		// Ignored during loading or while the pause button is disabled, so DisablePauseButton also
		// blocks the back key and focus-loss pauses.
		if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen) || !PauseButton.interactable)
		{
			return;
		}
		// True opens the pause screen; false opens the quit confirmation, but only when no popup
		// is already up. Both set timeScale to 0 to freeze scaled time.
		if (aUsePauseScreen)
		{
			Time.timeScale = 0f;
			MonoSingleton<CombatManager>.Instance.OnGamePaused();
			MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.PauseScreen, null);
		}
		else if (!MonoSingleton<PopupManagerGame>.Instance.IsPopupActive())
		{
			Time.timeScale = 0f;
			MonoSingleton<CombatManager>.Instance.OnGamePaused();
			MonoSingleton<PopupManagerGame>.Instance.ShowConfirmationPopupBlocker(LocalizationManager.GetTermTranslation("QuitLevel/Title", false), LocalizationManager.GetTermTranslation("QuitLevel/Desc", false), OnPopupClosed);
		}
	}

	public void DisplayBossHUD(EnemyController aBoss)
	{
		if (!base.gameObject.activeSelf || m_IsDisplayingBoss)
		{
			return;
		}
		m_WeeklyBossScore.SetTrackingBoss(aBoss);
		m_AreanaAnimator.SetTrigger("CombatArenaOut");
		m_LootAnimator.SetTrigger("LootOut");
		// The flag is set before the one-second wait, so calls made during the wait return early.
		m_IsDisplayingBoss = true;
		StartCoroutine(WaitLootandArenaOut(aBoss));
	}

	private void OnApplicationFocus(bool state)
	{
		// Losing focus opens the pause screen; a zero timeScale means the game is already paused,
		// so no second pause starts.
		if (!state && Time.timeScale != 0f)
		{
			PauseGame(true);
		}
	}

	private IEnumerator WaitLootandArenaOut(EnemyController aBoss)
	{
		// WaitForSeconds uses scaled time, so a paused game holds the boss panel back; the delay
		// lets the out animations play.
		yield return new WaitForSeconds(1f);
		m_BossObject.SetActive(true);
		m_BossAnimator.SetTrigger("BossIn");
		aBoss.DeathReached += HideBossHud;
		CurrentBossLifeBar.SetCharacter(aBoss);
	}

	public void HideBossHud(CharacterController aBoss)
	{
		// Unsubscribing makes the hide run once per boss, and clearing the flag allows the next
		// boss to be shown.
		aBoss.DeathReached -= HideBossHud;
		m_AreanaAnimator.SetTrigger("CombatArenaIn");
		m_LootAnimator.SetTrigger("LootIn");
		m_BossObject.SetActive(false);
		m_BossAnimator.SetTrigger("BossOut");
		m_IsDisplayingBoss = false;
	}

	public void DisablePauseButton()
	{
		PauseButton.interactable = false;
	}

	public void EnablePauseButton()
	{
		PauseButton.interactable = true;
	}

	public void SetKnightController(KnightController aKnightController)
	{
		OnKnightRegistered(aKnightController);
	}

	public void SetKnightsSwitchable(bool aValue)
	{
		// Enabling is refused while a fight is ongoing or a knight is KO; disabling always
		// applies.
		if (aValue && (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing() || MonoSingleton<CombatManager>.Instance.HasOneKnigthKO))
		{
			return;
		}
		CurrentKnightLifeBar.SetKnightsSwitchable(aValue);
	}

	public void SwitchKnights()
	{
		// Switching is turned off before the swap so the control cannot start another one.
		SetKnightsSwitchable(false);
		MonoSingleton<CombatManager>.Instance.SwapKnights();
	}

	public void RemoveReserveKnight()
	{
		CurrentKnightLifeBar.RemoveReserveKnight();
	}

	public bool HasReservedKnight()
	{
		return CurrentKnightLifeBar.HasReservedKnight();
	}

	private void OnKnightSwitched(KnightController aPreviouslySelected, KnightController aCurrentlySelected)
	{
		// The bar mapped to the incoming knight takes the outgoing one, then the current bar takes
		// the incoming one (last, since the spawn already mapped the incoming knight to it), and
		// the entries are swapped. With A→X and B→Y, where X is the current bar, switching to B
		// leaves A→Y and B→X.
		StartCoroutine(mKnightTypeBySlot[aCurrentlySelected.GetKnightType()].SetCharacter(aPreviouslySelected, 0f));
		StartCoroutine(CurrentKnightLifeBar.SetCharacter(aCurrentlySelected, 0.2f));
		mKnightTypeBySlot[aPreviouslySelected.GetKnightType()] = mKnightTypeBySlot[aCurrentlySelected.GetKnightType()];
		mKnightTypeBySlot[aCurrentlySelected.GetKnightType()] = CurrentKnightLifeBar;
	}

	protected override void OnDestroy()
	{
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;
		// These managers may already be gone during teardown, so their events are detached only
		// while they are still instantiated.
		if (MonoSingleton<CombatManager>.IsInstantiated)
		{
			MonoSingleton<CombatManager>.Instance.OnKnightSpawn -= OnKnightRegistered;
			MonoSingleton<CombatManager>.Instance.KnightSwitched -= OnKnightSwitched;
			MonoSingleton<CombatManager>.Instance.OnIntroAnimCompleted -= IntroCompleted;
		}
		if (MonoSingleton<EnemySpawnManager>.IsInstantiated)
		{
			MonoSingleton<EnemySpawnManager>.Instance.ReachNewBattleZone -= OnReachNewBattleZone;
			MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		}
		MonoSingleton<FXManager>.Instance.RemoveUISpecificPools();
		base.OnDestroy();
	}

	private void OnBackClicked()
	{
		// Back opens the quit confirmation only when the dialog screen is hidden, the tutorial is
		// not at the blocked step, this HUD is active and no video is playing.
		bool flag = !ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen).gameObject.activeSelf && MonoSingleton<TutorialManager>.Instance.CurrentTutorialStepIndex != TUTORIAL_STEP_TO_BLOCK && base.gameObject.activeSelf && !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying;
		if (flag)
		{
			PauseGame(false);
		}
	}

	private void OnPopupClosed()
	{
		// Detaching the back key first prevents another quit popup while combat ends.
		MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;
		TutorialManager instance = MonoSingleton<TutorialManager>.Instance;
		MissionData missionData = MonoSingleton<CombatManager>.Instance.MissionData;
		// During this mission's battle tutorial step, the step is cancelled instead of ending
		// combat; otherwise combat ends towards the world map. Either way the HUD hides and
		// timeScale returns to 1.
		if (MonoSingleton<TutorialManager>.IsInstantiated && instance.IsTutorialActive && instance.IsBattleTutorialStep && instance.GetCurrentTutorialMission() == missionData)
		{
			instance.CancelBattleTutorialStep();
		}
		else
		{
			MonoSingleton<CombatTransitionManager>.Instance.EndCombat(EScene.WorldMap, true, null, true);
		}
		ScreenManager.Instance.HideScreen(this);
		Time.timeScale = 1f;
	}

	private void OnKnightRegistered(KnightController aKnightController)
	{
		// Each spawned knight is mapped to the current bar and shown with no delay.
		mKnightTypeBySlot[aKnightController.GetKnightType()] = CurrentKnightLifeBar;
		StartCoroutine(CurrentKnightLifeBar.SetCharacter(aKnightController, 0f));
	}

	private void OnReachNewBattleZone(int atileIndex)
	{
		SetKnightsSwitchable(false);
		// During a boss fight the arena banner stays hidden and its counters are not updated.
		if (!m_IsDisplayingBoss)
		{
			if (!m_AreanaObject.activeSelf)
			{
				m_AreanaObject.SetActive(true);
			}
			m_AreanaAnimator.SetTrigger("CombatArenaIn");
			m_ArenaCounterTweener.enabled = true;
			ArenaCounter.text = MonoSingleton<EnemySpawnManager>.Instance.FightDoneCount.ToString();
			ArenaTotalCounter.text = MonoSingleton<EnemySpawnManager>.Instance.TotalFightCount.ToString();
			StartCoroutine(StopBattleTextTween());
		}
	}

	private IEnumerator StopBattleTextTween()
	{
		// The tween stays on for two of its durations, in scaled time, and is then disabled.
		yield return new WaitForSeconds(m_ArenaCounterTweener.duration * 2f);
		m_ArenaCounterTweener.enabled = false;
	}

	private void OnFightDone()
	{
		// The end of a fight re-enables switching, still subject to the KO check.
		SetKnightsSwitchable(true);
	}
}
