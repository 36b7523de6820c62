/*
 * Runs the adrenaline rush. Cast resolves the typed data and hands UnleashPower to the caster as
 * the callback. UnleashPower attaches a halo, raises move speed and adds a timed heal effect.
 * ManagePowerDone undoes the speed change before reporting completion.
 */
using UnityEngine;
using FrimaEngine;

public class AdrenalineRushPower : Power
{
	private AdrenalineRushData	m_TypedPowerData	= null;
	private PlayingFX			m_AdrenalineRushHalo= null;
	
	public override void Cast()
	{
		m_TypedPowerData = PowerUtil.GetPowerData( EPower.ADRENALINE_RUSH ) as AdrenalineRushData;
		
		SetPowerData( m_TypedPowerData );

		mCaster.CastPower(EPower.ADRENALINE_RUSH, UnleashPower );
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		m_AdrenalineRushHalo = FXManager.Instance.PlayFX(
				m_TypedPowerData.m_FX_AdrenalineRushHalo,
				mCaster.transform.position,
				Vector3.zero,
				GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
				"Power",
				GetDuration() );
		// Parenting keeps the halo on the caster for the whole power duration.
		m_AdrenalineRushHalo.transform.SetParent( mCaster.transform );

		AudioManager.Instance.PlaySound("Power_AdrenalineRush", mCaster.transform );
		
		// CHANGE THE SPEED
		mCaster.ChangeMoveSpeed ( m_TypedPowerData.m_IncreaseSpeedPercent );
		
		HealEffect lHealEffect = mCaster.AddStatusEffect<HealEffect>();
		
		if( lHealEffect != null )
		{
			HealEffectData lDotData = new HealEffectData( m_TypedPowerData.m_HealingPerTick, m_TypedPowerData.m_TickDuration );
			lDotData.m_Caster = mCaster.gameObject;
			lDotData.m_Duration = GetDuration();
			
			lHealEffect.Init( lDotData );
		}
	}

	private void KillPower()
	{
		AudioManager.Instance.StopSound("Power_AdrenalineRush");
		
		// Subtracts the same percent that unleashing added, so speed returns to its prior value
		// only if this data value has not changed in between.
		mCaster.ChangeMoveSpeed ( -m_TypedPowerData.m_IncreaseSpeedPercent );
	}

	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone (a_IsPowerCanceled);

		// On normal completion the halo expires by its own duration; only a cancel returns it to
		// the pool early.
		if( a_IsPowerCanceled && m_AdrenalineRushHalo != null )
		{
			m_AdrenalineRushHalo.AddToPool();
		}

		KillPower();

		OnPowerDone();
	}
}
