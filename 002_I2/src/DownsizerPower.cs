/*
 * Shrinks every targetable enemy for the power's duration. UnleashPower plays the activation
 * effect, takes the enemy list once, and starts two coroutines. After 0.8 s, each listed enemy
 * gets a shrink status and a received-damage modifier. Near the end of the duration, warning
 * effects appear on the same enemies, and after that the power forces itself done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class DownsizerPower : Power
{
	private const string ACTIVATION_SOUND = "DownSizer_SFX";
	private const string GROW_SOUND = "DownSizer_V2_SFX";
	private const string WARNING_SOUND = "DownSizer_Warning_SFX";

	private DownsizerData m_PowerData;
	/// <summary>
	/// Read once at unleash, so enemies that appear later are not affected; the warning pass reuses
	/// this same list.
	/// </summary>
	private List< CharacterController > enemiesToHit;

	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData( EPower.DOWNSIZER ) as DownsizerData;
		
		SetPowerData( m_PowerData );
		
		mCaster.CastPower( EPower.DOWNSIZER, UnleashPower );
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();
		
		MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 3f + m_PowerData.m_WaitingTimeFadeParticules, "Power", 3f );
		
		GetEnemiesOnScreen();
		
		StartCoroutine( WaitAndApplyEffects());
		StartCoroutine( WaitAndSpawnGrowBackFX() );
	}
	
	private void GetEnemiesOnScreen()
	{
		enemiesToHit = CombatEnemyUtil.GetTargetableEnemyList();
	}
	
	/// <summary>
	/// Plays the activation sound only when at least one enemy is listed. It then parents a shrink
	/// effect to each enemy so the effect follows it, and adds both status effects.
	/// </summary>
	private void ApplyShrinkToEnemies()
	{
		if ( enemiesToHit.Count > 0 )
		{
			MonoSingleton< GameAudioManager >.Instance.Play3DSoundWithParent( ACTIVATION_SOUND, mCaster.transform , 1f, 500f);
		}
		
		foreach( CharacterController enemy in enemiesToHit )
		{
			GameObject shrinkFX = MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_ShrinkFX, enemy.transform.position, Vector3.zero, 1f + m_PowerData.m_WaitingTimeFadeParticules, "Power", 1f ).gameObject;
			shrinkFX.transform.parent = enemy.transform;

			ApplyShrinkToEnemies( enemy );
			ApplyDamageReceiveModifier( enemy );
		}
	}

	
	/// <summary>
	/// Handles a single enemy; the shrink status gets the power's duration, target scale, scale
	/// speed, delay and grow sound.
	/// </summary>
	private void ApplyShrinkToEnemies( CharacterController aEnemy )
	{
		ShrinkEffect effect = aEnemy.AddStatusEffect<ShrinkEffect>();
		
		ShrinkEffectData data = new ShrinkEffectData();
		data.m_Duration = GetDuration();
		data.m_Target = aEnemy;
		data.m_ScaleMultiplier = m_PowerData.m_EnemyShrinkScale;
		data.m_ScaleSpeed = m_PowerData.m_ScaleSpeed;
		data.m_Delay = m_PowerData.m_ShrinkGrowthDelay;
		data.m_SoundToPlay = GROW_SOUND;
		data.m_IsKnight = false;
		data.m_StatusClass = typeof(ShrinkEffect);
		
		effect.Init( data );
	}

	
	private void ApplyDamageReceiveModifier( CharacterController aEnemy )
	{
		ReceivedDamageModifierEffect effect = aEnemy.AddStatusEffect<ReceivedDamageModifierEffect>();

		ReceivedDamageModifierEffectData data = new ReceivedDamageModifierEffectData();
		data.m_Duration = GetDuration();
		data.DamageReduction = GetEffect( m_PowerData.m_AttackPowerPErcent );
		data.mFlatDamage = m_PowerData.m_FlatBaseDamage;
		data.m_StatusClass = typeof( ReceivedDamageModifierEffect );
			
		effect.Init( data );
	}


	/// <summary>
	/// Waits for the duration minus its m_WarningSpawnDelay share: with a 10 s duration and 0.2,
	/// the warnings appear after 8 s. It then waits 1 s plus the fade time, which matches the
	/// warning effect's lifetime, and forces the power done. With those numbers, the power ends at
	/// 9 s plus the fade time after unleash.
	/// </summary>
	private IEnumerator WaitAndSpawnGrowBackFX()
	{
		yield return new WaitForSeconds( GetDuration() - GetDuration() * m_PowerData.m_WarningSpawnDelay );
		
		if ( enemiesToHit.Count > 0 )
		{
			MonoSingleton< GameAudioManager >.Instance.Play3DSoundWithParent( WARNING_SOUND, mCaster.transform, 1f, 500f);
		}

		foreach( CharacterController enemy in enemiesToHit )
		{
			GameObject growBackFX = MonoSingleton<FXManager>.Instance.PlayFX( m_PowerData.m_GrowFX, enemy.transform.position, Vector3.zero, 1f + m_PowerData.m_WaitingTimeFadeParticules, "Power", 1f ).gameObject;
			growBackFX.transform.parent = enemy.transform;
		}

		yield return new WaitForSeconds( 1f + m_PowerData.m_WaitingTimeFadeParticules );

		MonoSingleton< PowerActivationManager >.Instance.ForcePowerDone( m_PowerData.PowerID );
	}

	
	/// <summary>
	/// This 0.8 s delay runs in parallel with the warning timer, which counts from unleash, not
	/// from when the shrink is applied.
	/// </summary>
	private IEnumerator WaitAndApplyEffects()
	{
		yield return new WaitForSeconds( 0.8f );

		ApplyShrinkToEnemies();
	}

	/// <summary>
	/// StopAllCoroutines keeps a pending shrink or warning pass from running after the power ends;
	/// for example, a cancel before 0.8 s shrinks no enemy.
	/// </summary>
	protected override void ManagePowerDone( bool a_IsPowerCanceled )
	{
		base.ManagePowerDone( a_IsPowerCanceled );
		
		StopAllCoroutines();
		
		OnPowerDone();
	}
}
