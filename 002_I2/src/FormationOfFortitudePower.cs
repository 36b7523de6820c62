/*
 * Casts Formation of Fortitude. After the caster's cast, UnleashPower records the caster in the
 * shared data, picks the clone group for the knight type, and plays the activation sound and FX.
 * After ACTIVATION_FX_TIMING it spawns the clone group at the caster, and SetupClones initialises
 * each clone under the group, remembering the last one. Update keeps the group on the caster and
 * forces the power done once that last clone reports its fade done. ManagePowerDone stops the
 * coroutines and the audio.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;

public class FormationOfFortitudePower : Power
{
	private const int NB_OF_CLONES = 4;

	private const float ACTIVATION_FX_TIMING = 1f;
	private const float SPAWN_FX_LIFETIME = 3f;
	private const float SPAWN_FX_STAT_KILL_TIME = 1f;

	private GameObject m_KnightCloneFX;
	private FormationOfFortitudeData m_PowerData;
	/// <summary>
	/// Only the last clone initialised is polled; the power ends when its fade finishes.
	/// </summary>
	private FormationOfFortitudeClone m_LastCloneRef; 
	private AudioSource m_AudioSource;
	private RData m_CurrentCloneToUse;
	/// <summary>
	/// Keeps ForcePowerDone from being called on every frame after the fade.
	/// </summary>
	private bool m_IsForceDone;

	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.FORMATION_OF_FORTITUDE) as FormationOfFortitudeData;
		SetPowerData(m_PowerData);
		mCaster.CastPower(EPower.FORMATION_OF_FORTITUDE, UnleashPower);
	}

	private void Update()
	{
		if (m_KnightCloneFX != null)
		{
			m_KnightCloneFX.transform.position = mCaster.transform.position;
			if (m_LastCloneRef.GetFadeDone() && !m_IsForceDone)
			{
				MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_PowerData.PowerID);
				m_IsForceDone = true;
			}
		}
	}

	/// <summary>
	/// There is no default case: a knight type not listed leaves the previous clone group in place.
	/// </summary>
	private void GetCloneType()
	{
		switch (mCaster.GetKnightType())
		{
			case EKnightType.Clay:
				m_CurrentCloneToUse = m_PowerData.m_ClayClones;
				break;
			case EKnightType.Macy:
				m_CurrentCloneToUse = m_PowerData.m_MacyClones;
				break;
			case EKnightType.Aaron:
				m_CurrentCloneToUse = m_PowerData.m_AaronClones;
				break;
			case EKnightType.Lance:
				m_CurrentCloneToUse = m_PowerData.m_LanceClones;
				break;
			case EKnightType.Axl:
				m_CurrentCloneToUse = m_PowerData.m_AxlClones;
				break;
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// Clones read the caster from this field in CloneSetup, so it must be set before
		// SpawnClones runs.
		m_PowerData.m_Caster = mCaster;
		GetCloneType();
		m_IsForceDone = false;
		m_AudioSource = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_PowerData.m_ActivationSound, mCaster.transform, 1f, 500f, 1f);
		StartCoroutine(WaitAndFadeSound());
		// The lifetime exceeds the power duration by the particle fade margin.
		float realDuration = GetDuration() + m_PowerData.m_WaitingTimeFadeParticules; 
		GameObject fxRef = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position,
			Vector3.zero, realDuration, "Power", GetDuration()).gameObject;
		fxRef.transform.parent = mCaster.transform;
		StartCoroutine(SpawnClones());
	}

	/// <summary>
	/// Waits until the last m_SoundFadeTime seconds of the duration, then lowers the volume by one
	/// unit per second. With a duration of 10 and a fade time of 1, the fade starts at about 9 s,
	/// and a volume of 1 reaches 0 about 1 s later.
	/// </summary>
	private IEnumerator WaitAndFadeSound()
	{
		float timer = 0f;
		while (timer < GetDuration() - m_PowerData.m_SoundFadeTime)
		{
			timer += Time.deltaTime;
			yield return 0;
		}
		timer = 0f;
		// Loops while any volume remains or the fade time has not yet passed, whichever lasts
		// longer.
		while (m_AudioSource.volume > 0f || timer < m_PowerData.m_SoundFadeTime)
		{
			float dt = Time.deltaTime;
			timer += dt;
			m_AudioSource.volume -= dt;
			yield return null;
		}		
	}

	private void SetupClones()
	{
		foreach (Transform child in m_KnightCloneFX.transform)
		{
			// Each FormationOfFortitudeClone on each direct child gets its own spawn FX and an
			// Init call with the shared data.
			foreach (FormationOfFortitudeClone clone in child.gameObject.GetComponents<FormationOfFortitudeClone>())
			{
				GameObject spawnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_SpawnFX,
					clone.transform.position, Vector3.zero, FormationOfFortitudePower.SPAWN_FX_LIFETIME, "Power",
					FormationOfFortitudePower.SPAWN_FX_STAT_KILL_TIME).gameObject;
				spawnFX.transform.parent = clone.gameObject.transform;
				m_LastCloneRef = clone;

				clone.Init(m_PowerData);
			}
		}
	}

	private IEnumerator SpawnClones()
	{
		yield return new WaitForSeconds(FormationOfFortitudePower.ACTIVATION_FX_TIMING);
		
		float realDuration = GetDuration() + m_PowerData.m_WaitingTimeFadeParticules;

		m_KnightCloneFX = MonoSingleton<FXManager>.Instance.PlayFX(m_CurrentCloneToUse, mCaster.transform.position,
			Vector3.zero, realDuration, "Power", GetDuration()).gameObject;
		SetupClones();
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// Stops the sound fade and any clone spawn still waiting.
		StopAllCoroutines();
		if (m_AudioSource != null)
		{
			m_AudioSource.Stop();
			m_AudioSource = null;
		}

		OnPowerDone();
	}
}
