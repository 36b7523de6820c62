/*
 * Base class for scripted mission events. Launch locks the controlled knight and shows a loading
 * transition. When the screen animation finishes, Load starts the voice-over sound bank load. A
 * subclass must call LoadDone when its own setup is ready; LoadDone hides the HUD and transition
 * and then calls Run. EndEvent restores battle and camera and clears powers. It may spawn a
 * celebration cutscene and wait for it, and it always ends in EventDone, which raises OnEventDone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FrimaEngine;

public class MissionEvent : MonoBehaviour
{
	private const string BASE_SOUNDBANK_PATH = "Audio/SoundBanks/VO/MissionEvent/";

	public event System.Action OnEventDone;

	public float m_CamTransitionDuration = 0;
	public CamFollowTarget m_CamFollowTarget;
	public Vector3 m_EventCenter;
	public GameObject m_EndCutsceneGO;

	public List<DialogTextData> m_DialogList;	

	private KnightCelebrationCutscene m_EndCutscene;
	private FrimaEngine.RData mLoadedDialogSoundbank;

	public virtual void Launch()
	{
		KnightController lKnight = CombatManager.Instance.GetControlledKnight();
		lKnight.GetCrowdControlled(new CrowdControlledInfo("CutScene"));
		lKnight.KnightVisualRef.m_SelectedFX.gameObject.SetActive(false);

		ScreenManager.OnScreenAnimationInDone += OnTransitionInDone;
		
		LoadingTransitionManager.Instance.ShowTransition();
	}

	private void OnTransitionInDone(FrimaEngine.RData aRData, FrimaEngine.UIScreen aScreen)
	{
		// The static event is unsubscribed at once, so this handler runs once and does not keep
		// this object referenced.
		ScreenManager.OnScreenAnimationInDone -= OnTransitionInDone;
		
		Load();
	}
	
	/// <summary>
	/// The base version never calls LoadDone; overrides must do so, as FindMacyMissionEvent does at
	/// the end of its spawn coroutine.
	/// </summary>
	public virtual void Load()
	{
		CoroutineManager.Instance.StartCoroutine(LoadDialogSoundbank());
	}

	public virtual void LoadDone()
	{
		UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.CombatHUD);
		LoadingTransitionManager.Instance.HideTransition();
		Run();
	}

	protected IEnumerator LoadDialogSoundbank()
	{
		mLoadedDialogSoundbank = GetCutSceneVOSoundBank();
		if (FrimaEngine.RData.IsNullOrEmpty(mLoadedDialogSoundbank) == false)
		{
			// Polls once per frame until the AudioManager exists, before the bank is requested.
			while (AudioManager.IsInstantiated == false)
			{
				yield return new WaitForEndOfFrame();
			}
			yield return AudioManager.Instance.LoadSoundBank(new FrimaEngine.SoundBankInfo(mLoadedDialogSoundbank, SoundCategory.VO.ToString()), null);
		}
		else
		{
			Debug.LogWarning("MissionEvent::LoadDialogSoundBank. Error loading soundBank for: " + gameObject.name);
		}
	}

	protected virtual FrimaEngine.RData GetCutSceneVOSoundBank()
	{
		// Strips every "(Clone)" so instantiated copies resolve to the same bank;
		// "FindMacy(Clone)" becomes "FindMacy".
		string lGameObjectName = gameObject.name;
		while (lGameObjectName.Contains("(Clone)"))
		{
			lGameObjectName = lGameObjectName.Replace("(Clone)", string.Empty);
		}
		
		string soundBankVOPath = BASE_SOUNDBANK_PATH + lGameObjectName;
		// The bank name adds the current localization language code, so each language has its own
		// voice-over bank.
		string soundBankVOName = lGameObjectName + "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;

		FrimaEngine.RData _soundBank = new FrimaEngine.RData(soundBankVOPath, soundBankVOName, typeof(GameObject));

		if (FrimaEngine.RData.IsNullOrEmpty(_soundBank))
		{
			Debug.LogWarning("CutScene::GetCutSceneVOSoundBank, No cutscene VO : soundBankVOPath: " + soundBankVOPath + " soundBankVOName: " + soundBankVOName);
		}
		return _soundBank;
	}

	protected IEnumerator UnloadDialogSoundbank()
	{
		if (FrimaEngine.RData.IsNullOrEmpty(mLoadedDialogSoundbank) == false)
		{
			AudioManager.Instance.UnloadSoundBank(mLoadedDialogSoundbank);
			// Cleared so that a repeated unload does nothing.
			mLoadedDialogSoundbank = null;
		}
		yield return null;
	}

	protected void StartCam(Transform aCamTarget)
	{
		// A null anchor keeps the targets already set in the inspector.
		if (aCamTarget != null)
		{
			m_CamFollowTarget.m_Ori.m_Target = aCamTarget;
			m_CamFollowTarget.m_Pos.m_Target = aCamTarget;
		}

		CombatCamera lCam = (CombatCamera)Camera.main.transform.parent.GetComponent<CombatCamera>();
		lCam.SetCombatCollisionsActive(false, 0);
		lCam.SetShieldHUDColiderActive(false);

		// Zero or negative durations snap straight to following; positive ones tween over that
		// many seconds first.
		if (m_CamTransitionDuration <= 0)
			lCam.FollowTarget(m_CamFollowTarget, CAM_PRIORITY.MEDIUM);
		else
			lCam.MoveToFollowTarget(m_CamFollowTarget, m_CamTransitionDuration, CAM_PRIORITY.MEDIUM);
	}

	virtual public void Run() {}

	virtual protected void EndEvent()
	{
		if (CombatManager.Instance.IsBattlePaused() == true)
			CombatManager.Instance.ResumeBattle();

		CombatCamera lCam = (CombatCamera)Camera.main.transform.parent.GetComponent<CombatCamera>();
		lCam.SetIdle();

		// Unequip All powers
		InventoryManager.Instance.SetPowerAtIndex(0, EPower.NONE);
		InventoryManager.Instance.SetPowerAtIndex(1, EPower.NONE);
		InventoryManager.Instance.SetPowerAtIndex(2, EPower.NONE);

		// With a cutscene, the bank unload and EventDone wait for its end callback; without one,
		// they happen immediately.
		if (m_EndCutsceneGO != null)
		{
			CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_CutSceneBC + m_EndCutsceneGO.name);
			m_EndCutscene = ((GameObject)GameObject.Instantiate(m_EndCutsceneGO, m_EventCenter, Quaternion.identity)).gameObject.GetComponent<KnightCelebrationCutscene>();
			m_EndCutscene.m_OnCutsceneEnd += CutsceneEnd;
		}
		else
		{
			CoroutineManager.Instance.StartCoroutine(UnloadDialogSoundbank());
			EventDone();
		}
	}

	private void CutsceneEnd()
	{
		// Unsubscribed so a repeated callback cannot finish the event twice.
		m_EndCutscene.m_OnCutsceneEnd -= CutsceneEnd;
		CoroutineManager.Instance.StartCoroutine(UnloadDialogSoundbank());
		EventDone();
	}

	private void EventDone()
	{
		if (OnEventDone != null)
		{
			OnEventDone();
		}

		KnightController lKnight = CombatManager.Instance.GetControlledKnight();
		// The knight may be missing at this point, so the selection effect is restored only when
		// one exists.
		if (lKnight != null)
			lKnight.KnightVisualRef.m_SelectedFX.gameObject.SetActive(true);
	}
}
