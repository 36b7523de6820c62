/*
 * Cast registers the data and hands UnleashPower to the caster. Unleashing plays the power sound
 * and starts WaitAndActivate. That coroutine spawns the shield effect at the caster and lets
 * Update keep it on the caster. Two seconds later it adds a received-damage reduction that lasts
 * for the power's Duration. When the power ends, the sound fades out over one second, the shield
 * returns to its pool and completion is signalled.
 */
using System; // Action
using System.Collections;
using UnityEngine;

public class ShieldOfSchoolingPower : Power
{
	private const string		POWER_SOUND = "Power_ShieldOfSchooling";
	private const float			WAIT_ACTIVATION_TIME = 2.0f;
	
	private ShieldOfSchoolingData	m_PowerData;
	/// <summary>
	/// Gates the follow in Update until the shield effect has been spawned.
	/// </summary>
	private	bool				m_ActivationCompleted;
	private PlayingFX			m_Shield;

	public override void	Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.SHIELD_OF_SCHOOLING) as ShieldOfSchoolingData;
		SetPowerData(m_PowerData);
		mCaster.CastPower(EPower.SHIELD_OF_SCHOOLING, new Action(UnleashPower));
	}

	void	Update()
	{
		if (m_ActivationCompleted && m_Shield != null)
		{
			m_Shield.transform.position = mCaster.transform.position;
		}
	}

	public override void	UnleashPower()
	{
		base.UnleashPower();
		FrimaEngine.AudioManager.Instance.PlaySound(POWER_SOUND);
		StartCoroutine("WaitAndActivate");
	}

	private void	AugmentDef()
	{
		// AddStatusEffect can return null, and in that case no reduction is applied.
		ReceivedDamageModifierEffect SpdModSE = mCaster.AddStatusEffect<ReceivedDamageModifierEffect>();
		if (SpdModSE != null)
		{
			float DmgReductionValue = PowerUtil.GetEffect(m_PowerData.m_DefenseModifier, EPowerColor.BLUE);
			ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
			data.DamageReduction = GetEffect(DmgReductionValue);
			data.m_Duration = m_PowerData.Duration;
			data.m_StatusClass = typeof(ReceivedDamageModifierEffect);
			SpdModSE.Init(data);
		}
	}

	void	Init()
	{
		m_ActivationCompleted = false;
	}

	IEnumerator	WaitAndActivate()
	{
		Init();
		m_Shield = FXManager.Instance.PlayFX(m_PowerData.m_ShieldFX, mCaster.transform.position, Vector3.zero, m_PowerData.Duration, "Power");
		m_ActivationCompleted = true;

		// The shield effect appears at once, but the defense bonus only starts after this delay.
		yield return new WaitForSeconds(WAIT_ACTIVATION_TIME);

		AugmentDef();
	}

	protected override void	ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		FrimaEngine.AudioManager.Instance.StopSound(POWER_SOUND, 1f);
		m_Shield.AddToPool();
		OnPowerDone();
	}
}
