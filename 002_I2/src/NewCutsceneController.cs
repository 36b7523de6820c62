/*
 * Drives an animator-timed cutscene: animation events call PlayEvent, PlayAnim and SetTrigger to
 * play clips, fire triggers and open dialogs. Showing a dialog can pause the animator until the
 * dialog completes and restores speed 1. On Awake a voice-over sound bank is chosen from the
 * object name and the current language. The bank is loaded, cutscene music starts, and the bank is
 * unloaded on destroy. EndCutscene restores the power HUD and, once only, hides the dialog and
 * either invokes m_OnCutsceneEnd or returns to the world map.
 */
#define ENABLE_CRITTERCISM
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using System;

public class NewCutsceneController : MonoBehaviour
{
	public List<GameObject> m_Actors;
	public List<CutsceneEventYo> m_Events;
	public Action m_OnCutsceneEnd;
	[Header("Fast Forward : (Experimental)")]
	public bool m_UseFastForward;
	public float m_FastForwardTo;
	public float m_FastForwardSpeed = 10f;
	public bool m_IsDummy;
	public EMusic m_MusicToPlay = EMusic.Cutscene01Music;
	private const string BASE_PATH = "Audio/SoundBanks/VO/CutScene/";
	private RData m_AudioBank;
	private string m_CutSceneName;
	private bool m_EndCutsceneCalled;
	private List<DialogTextData> mCurrentDialog;
	protected Animator mAnimator;

	/// <summary>
	/// An index at or beyond the event count is ignored. An empty animation name skips the clip,
	/// and an empty dialog list skips the popup.
	/// </summary>
	public void PlayEvent(int aId)
	{
		if (this.m_Events.Count <= aId)
		{
			return;
		}
		GameObject @object = this.m_Events[aId].m_Object;
		if (!string.Empty.Equals(this.m_Events[aId].m_AnimName))
		{
			@object.GetComponent<Animator>().Play(this.m_Events[aId].m_AnimName);
		}
		if (this.m_Events[aId].m_Dialog.Count > 0)
		{
			this.mCurrentDialog = this.m_Events[aId].m_Dialog;
			this.ShowDialog();
		}
	}

	public void PlayAnim(AnimationEvent aEvent)
	{
		// The animation event's int parameter selects the actor and its string parameter names the
		// state; out-of-range indices are ignored.
		int intParameter = aEvent.intParameter;
		if (this.m_Actors.Count > intParameter)
		{
			this.m_Actors[intParameter].GetComponent<Animator>().Play(aEvent.stringParameter);
		}
	}

	/// <summary>
	/// Pauses the animator only if the popup is already active; OnDialogCompleted sets the speed
	/// back to 1.
	/// </summary>
	public void WaitForDialogEnd()
	{
		DialogPopup dialogPopup = MonoSingleton<DialogManager>.Instance.GetDialogPopup();
		if (dialogPopup != null && dialogPopup.gameObject.activeSelf)
		{
			this.mAnimator.speed = 0f;
		}
	}

	public void SetTrigger(AnimationEvent aEvent)
	{
		int intParameter = aEvent.intParameter;
		if (this.m_Actors.Count > intParameter)
		{
			this.m_Actors[intParameter].GetComponent<Animator>().SetTrigger(aEvent.stringParameter);
		}
	}

	private void Awake()
	{
		this.mAnimator = base.GetComponent<Animator>();
		// The name must be set before the coroutine starts, because GetCutSceneVOSoundBank runs
		// synchronously up to the first yield and builds its path from it.
		this.m_CutSceneName = base.gameObject.name;
		base.StartCoroutine(this.LoadSoundBank());
		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_CutSceneBC + this.m_CutSceneName);
	}

	private IEnumerator LoadSoundBank()
	{
		this.m_AudioBank = this.GetCutSceneVOSoundBank();
		if (!RData.IsNullOrEmpty(this.m_AudioBank) && MonoSingleton<AudioManager>.IsInstantiated)
		{
			yield return MonoSingleton<AudioManager>.Instance.LoadSoundBank(new SoundBankInfo(this.m_AudioBank, SoundCategory.VO.ToString()), new Action<SoundBankInfo>(this.OnARSoundBankLoaded));
		}
		else
		{
			// With no bank or no audio manager, the load callback still runs with null.
			this.OnARSoundBankLoaded(null);
		}
		// Music starts only after the bank load has been awaited or skipped.
		if (MonoSingleton<GameAudioManager>.IsInstantiated)
		{
			MonoSingleton<GameAudioManager>.Instance.Play2DMusic(this.m_MusicToPlay.ToString(), 1f);
		}
		yield break;
	}

	private void Start()
	{
		if (MonoSingleton<UnityScreenManagerGame>.IsInstantiated)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
		}
		if (MonoSingleton<CombatManager>.Instance != null && MonoSingleton<CombatManager>.Instance.CombatHUD != null)
		{
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.gameObject.SetActive(false);
		}
	}

	protected virtual void ShowDialog()
	{
		MonoSingleton<DialogManager>.Instance.ShowDialog(this.mCurrentDialog, new Action(this.OnDialogCompleted), null, true, EDialogDirection.Left);
	}

	protected virtual void OnDialogCompleted()
	{
		this.mAnimator.speed = 1f;
	}

	protected void EndCutscene()
	{
		// A dummy cutscene never restores the HUD or leaves the scene.
		if (this.m_IsDummy)
		{
			return;
		}
		if (MonoSingleton<CombatManager>.Instance != null && MonoSingleton<CombatManager>.Instance.CombatHUD != null)
		{
			MonoSingleton<CombatManager>.Instance.CombatHUD.PowerHUD.gameObject.SetActive(true);
		}
		// The HUD is re-enabled on every call, but this guard makes the hide, callback and level
		// change happen only once.
		if (!this.m_EndCutsceneCalled)
		{
			MonoSingleton<DialogManager>.Instance.HideDialog();
			this.m_EndCutsceneCalled = true;
			if (this.m_OnCutsceneEnd != null)
			{
				this.m_OnCutsceneEnd();
			}
			else
			{
				// With no callback assigned, the default exit is the world map.
				MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.WorldMap, true, null, false, false, true);
			}
		}
	}

	protected virtual RData GetCutSceneVOSoundBank()
	{
		// For example, an object named "Intro" with language "fr" yields path
		// "Audio/SoundBanks/VO/CutScene/Intro" and name "Soundbank_Intro_fr".
		string soundBankVOPath = "Audio/SoundBanks/VO/CutScene/" + this.m_CutSceneName;
		string soundBankVOName = "Soundbank_" + this.m_CutSceneName + "_" + I2.Loc.LocalizationManager.CurrentLanguageCode;
		RData result = new RData(soundBankVOPath, soundBankVOName, typeof(GameObject));
		if (RData.IsNullOrEmpty(result))
		{
			Debug.LogError("CutScene::GetCutSceneVOSoundBank, No cutscene VO : soundBankVOPath: " + soundBankVOPath + " soundBankVOName: " + soundBankVOName);
		}
		return result;
	}

	private void OnARSoundBankLoaded(SoundBankInfo aLoadedSoundBank)
	{
	}

	private IEnumerator FastForward()
	{
		bool isFastForward = false;
		float playbackTime = 0f;
		if (this.m_FastForwardTo > 0f)
		{
			isFastForward = true;
		}
		while (isFastForward)
		{
			// Adds the fractional part of layer 0's normalized time each frame at the fast speed
			// until the sum passes m_FastForwardTo. A target of 0 or less skips the loop.
			playbackTime += this.mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime % 1f;
			this.mAnimator.speed = this.m_FastForwardSpeed;
			if (playbackTime > this.m_FastForwardTo)
			{
				this.mAnimator.speed = 1f;
				isFastForward = false;
			}
			yield return null;
		}
		yield break;
	}

	public void UnloadSoundBank()
	{
		if (!RData.IsNullOrEmpty(this.m_AudioBank))
		{
			MonoSingleton<AudioManager>.Instance.UnloadSoundBank(this.m_AudioBank);
		}
	}

	private void OnDestroy()
	{
		this.UnloadSoundBank();
	}
}
