/*
 * Runs the world map's HUD screen: team name, level and experience bar, leaderboard countdown,
 * daily bonus ready icon, and a compass pointing at the current mission of the last unlocked zone,
 * rebuilt whenever a zone unlocks. ShowHud and HideHud, called by the world camera around its
 * animations, play the in/out animation and toggle the canvas and effect objects. Navigation
 * buttons lead to scene changes and popups, and the back button is ignored while the minimap popup
 * is open. Subscriptions made in Awake and Start are removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using FrimaEngine;
using TMPro;
using I2.Loc;

public class WorldMapHUD : UIScreen
{
	/// <summary>
	/// Filled with the remaining time's days, hours and seconds.
	/// </summary>
	private const string LEADERBOARD_TIMER_FORMAT = "{0}d {1}h {2:00}s";
	
	private const string LOCLEVEL 			= "Generic/Level";

	private const string LOC_TEAM_NAME		= "KnightSelector/NexoTeam";

	/// <summary>
	/// Loaded in Start; AddCompass instantiates their target, and OnDestroy disposes them.
	/// </summary>
	public RData m_Compass;
	public RData m_CompassBoss;
	/// <summary>
	/// Holds at most one regular compass, since AddCompass clears it before adding; boss compasses
	/// are never stored here.
	/// </summary>
	private List<Compass> mCompassList = new List<Compass>();

	public event Action OnFortrexMoveTutorialCompleted;

	//---- DAILY BONUS ----
	public GameObject m_DailyBonusButton;
	public GameObject m_DailyBonusReadyIcon;
	
	///---- LEADERBOARD ----
	public TextMeshProUGUI m_LeaderBoardTimerLabel;

	//----NAVIGATION----
	public ButtonIgloo m_BackButton; // -> Main menu
	public FortrexHUD FortrexHud;
	
	public ButtonIgloo FortrexMoveTutorialButton;
	/// <summary>
	/// Makes the completion event fire only once.
	/// </summary>
	private bool m_FortrexMoveTutorialDone;

	public NexProgressBar m_ExperienceBar;
	public List<GameObject> m_FxList;
	
	public TextMeshProUGUI m_TeamName;
	public TextMeshProUGUI m_LevelTextLabel;
	public TextMeshProUGUI m_LevelNumberLabel;

	private WorldMinimapPopup m_WorldMinimapPopup;
	/// <summary>
	/// While true, OnBackClick returns at once.
	/// </summary>
	private bool m_WorldMinimapActive;

	public LegoNexScreenAnimator m_HudAnim;
	public bool m_IsShown = true;
	
	public event Action WorldMapHUDVisible;
	
	// Use this for initialization
	void Awake()
	{
		// IsInstantiated is checked first so this does not create the tutorial manager. At the
		// equipment-button steps the Fortrex button is pressed automatically.
		if (MonoSingleton<TutorialManager>.IsInstantiated)
		{
			var aCurrentTutorialStep = MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep();
			if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
			{
				if (aCurrentTutorialStep == ETutorialStep.KnightEquipmentButtonClick ||
					aCurrentTutorialStep == ETutorialStep.EquipmentUpgrade_KnightEquipmentButtonClick)
				{
					FortrexHud.OnClickFortrexButton();
				}
			}
		}

		// Removed in OnDestroy and also in OnBackClick before leaving the scene.
		InputManager.Instance.OnBackButtonPressed += OnBackClick;
	}
	
	// Use this for initialization
	void Start()
	{
		m_Compass.Load();
		m_CompassBoss.Load();
		
		SetupExperienceBar();

		ProgressionManager.Instance.ZoneProgression.OnZoneUnlocked += OnZoneUnlocked;
		// The handler ignores its argument and reads the last unlocked zone, so this call places
		// the compass for the state at start-up.
		OnZoneUnlocked(EZone.Count);
	}

	public void ShowHud()
	{
		m_HudAnim.PlayAnimIn(null);
		m_IsShown = true;
		
		// Re-enabled here because OnAnimationOutDone disables the canvas.
		gameObject.GetComponent<Canvas>().enabled = true;
		
		for (int i = 0, iMax = m_FxList.Count; i < iMax; ++i)
		{
			m_FxList[i].SetActive(true);
		}
		
		if (WorldMapHUDVisible != null)
		{
			WorldMapHUDVisible();
		}
	}

	public void HideHud()
	{
		m_IsShown = false;
		// The canvas stays on until the out animation finishes, while the effects turn off at
		// once.
		m_HudAnim.PlayAnimOut(OnAnimationOutDone);
		
		for (int i = 0, iMax = m_FxList.Count; i < iMax; ++i)
		{
			m_FxList[i].SetActive(false);
		}
	}

	void OnAnimationOutDone(UIScreen aScreen)
	{
		gameObject.GetComponent<Canvas>().enabled = false;
		
	}

	public void DailyBonusChestChosen()
	{
		// If the bonus is not ready yet, the icon is hidden and a listener turns it on when the
		// timer completes.
		if (ProgressionManager.Instance.m_DailyBonusTimer.IsComplete)
		{
			m_DailyBonusReadyIcon.SetActive(true);
		}
		else
		{
			m_DailyBonusReadyIcon.SetActive(false);
			TimeManager.Instance.RegisterTimerListener(ProgressionManager.Instance.m_DailyBonusTimer, OnDailyBonusTimerDone);
		}
	}

	private void OnDailyBonusTimerDone(PersistentTimer aTimer)
	{
		// The timer is compared so that only the daily bonus timer clears the icon's listener.
		if (aTimer == ProgressionManager.Instance.m_DailyBonusTimer)
		{
			TimeManager.Instance.UnregisterTimerListener(ProgressionManager.Instance.m_DailyBonusTimer, OnDailyBonusTimerDone);
			m_DailyBonusReadyIcon.SetActive(true);
		}
	}

	public void ShowFortrexMoveTutorialButton()
	{
		FortrexMoveTutorialButton.gameObject.SetActive(true);
		for (int i = 0; i < mCompassList.Count; i++)
		{
			mCompassList[i].gameObject.SetActive(false);
		}
	}
	
	public void OnFortrexMoveTutorialButtonClick()
	{
		if (!m_FortrexMoveTutorialDone)
		{
			m_FortrexMoveTutorialDone = true;
			if (OnFortrexMoveTutorialCompleted != null)
			{
				OnFortrexMoveTutorialCompleted();
			}
			FortrexMoveTutorialButton.gameObject.SetActive(false);
			for (int i = 0; i < mCompassList.Count; i++)
			{
				mCompassList[i].gameObject.SetActive(true);
			}
		}
	}
	
	private IEnumerator UpdateLeaderBoardTimeRemaining()
	{
		while (true)
		{
			// Updates the label once per second, with the first update after one second.
			yield return new WaitForSeconds(1.0f);

			var timer = ProgressionManager.Instance.BossProgressionManager.WeeklyBossResetTimer;

			var remainingTime = timer.RemainingTime;
			string displayedTime = string.Format(LEADERBOARD_TIMER_FORMAT, remainingTime.Days.ToString(),
				remainingTime.Hours.ToString(), remainingTime.Seconds.ToString());
			
			m_LeaderBoardTimerLabel.text = displayedTime;
		}
	}
	
	public void OnScanShield()
	{
		// Scanning is blocked during the power-scan tutorial.
		if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive && MonoSingleton<TutorialManager>.Instance.IsPowerScanTutorial)
		{
			return;
		}
		
		UnityScreenManagerGame.Instance.ChangeLevel(EScene.ShieldScanner);
	}

	public void OnBackClick()
	{
		if (m_WorldMinimapActive)
		{
			return;
		}
		
		// Leaves only when no loading screen is up, no dialog is showing, this HUD is active and
		// no video is playing. The dialog screen must exist, because its gameObject is read
		// without a null check.
		if (m_BackButton.interactable
			&& !ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.Loading).m_Screen)
			&& !ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen).gameObject.activeSelf
			&& gameObject.activeSelf
			&& !MonoSingleton<VideoPlaybackManager>.Instance.IsPlaying)
		{
			// Unsubscribed before the level change so further back presses during loading do
			// nothing here.
			InputManager.Instance.OnBackButtonPressed -= OnBackClick;
			ScreenInfo screenInfo = new ScreenInfo(EScreen.MainMenu);
			UnityScreenManagerGame.Instance.ChangeLevel(EScene.MainMenu, aOpenedScreenInfo:screenInfo);

			MonoSingleton<GameAudioManager>.Instance.Play2DMusic(EMusic.InFortexMusic.ToString());
		}
	}

	public void OnKnightEquipmentClick()
	{
		UnityScreenManagerGame.Instance.ChangeLevel(EScene.KnightUpgradeRoom);
	}

	public void OnLeaderboardClick()
	{
		UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.LeaderboardPopup, null);
	}

	public void OnDailyBonusClick()
	{
		UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.DailyBonusPopup, null);
	}

	public void OnWorldMinimapClick()
	{
		StartCoroutine(LoadWorldMapMinimap());
	}
	
	private IEnumerator LoadWorldMapMinimap()
	{
		Coroutine<UIScreen> screenLoad = UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.WorldMinimap, null);
		// Waits for the popup to load; only then does Value hold the screen.
		yield return screenLoad.coroutine;
		
		m_WorldMinimapPopup = screenLoad.Value as WorldMinimapPopup;
		// Removed again in OnWorldMinimapClose.
		m_WorldMinimapPopup.OnClickCloseEvent += OnWorldMinimapClose;
		
		m_WorldMinimapActive = true;
	}

	public void OnWorldMinimapClose()
	{
		m_WorldMinimapActive = false;
		
		m_WorldMinimapPopup.OnClickCloseEvent -= OnWorldMinimapClose;
	}
	
	public void AddCompass(Transform aTarget, bool aIsBoss = false)
	{
		// Replaces the tracked compass. A boss compass is not in the list, so later calls never
		// destroy it.
		if (mCompassList.Count > 0)
		{
			Destroy(mCompassList[0].gameObject);
			mCompassList.Clear();
		}

		GameObject compassGo = (aIsBoss ? m_CompassBoss.target as GameObject : m_Compass.target as GameObject);
		compassGo = Instantiate(compassGo);
		// Passing false keeps the prefab's local layout under the HUD.
		compassGo.transform.SetParent(transform, false);
		
		Compass compass = compassGo.GetComponent<Compass>();
		compass.SetCamera(m_ScreenCameras[0]);
		compass.SetTarget(aTarget);

		// Only regular compasses are tracked, so the tutorial button hides and shows just these.
		if (!aIsBoss)
		{
			mCompassList.Add(compass);
		}
	}

	protected override void OnDestroy()
	{
		// Unregisters even if no listener was registered.
		TimeManager.Instance.UnregisterTimerListener(ProgressionManager.Instance.m_DailyBonusTimer, OnDailyBonusTimerDone);
		
		ProgressionManager.Instance.ZoneProgression.OnZoneUnlocked -= OnZoneUnlocked;
		
		mCompassList.Clear();

		m_Compass.Dispose();
		m_CompassBoss.Dispose();
		
		InputManager.Instance.OnBackButtonPressed -= OnBackClick;
		
		base.OnDestroy();
	}

	void SetupExperienceBar()
	{
		m_TeamName.text = LocalizationManager.GetTermTranslation(LOC_TEAM_NAME);
		m_LevelTextLabel.text = LocalizationManager.GetTermTranslation(LOCLEVEL);
		m_LevelNumberLabel.text = CharacterLevelManager.Instance.CharacterLevel.ToString();
		
		// NoAnim sets the fill straight away.
		StartCoroutine(m_ExperienceBar.SetProgressBar(CharacterLevelManager.Instance.GetExperienceBarFillAmount(), EProgressAnim.NoAnim));
		
		
	}

	private void OnZoneUnlocked(EZone aUnlockedZone = EZone.Count)
	{
		var zone = WorldMapManager.Instance.GetLastZoneUnlocked();
		// When the zone has no available mission, no compass is added and any existing one stays.
		var firstMission = zone.m_SpawnManager.GetCurrentAvailableMission();
		if (firstMission != null)
		{
			AddCompass(firstMission.transform);
		}
	}
	
}
