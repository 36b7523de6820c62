/*
 * Runs a chain-strike power: after a short charge, the caster is hidden, its physics is turned off
 * and game time slows to 0.3, while a trail effect hops from enemy to enemy and hits each one it
 * reaches. Cast loads the data and hands UnleashPower to the caster. UnleashPower subscribes to
 * pause events, starts the aura, paralyses the caster and runs the ChargeExplosion coroutine.
 * Update then picks a new target every m_PowerSpeed real seconds and moves the trail each frame.
 * When no next target is found, or the power finishes, StopAllEffect restores visibility, physics,
 * normal time and the caster's freedom.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class BeamJumpPower : Power
{
	BeamJumpData								m_TypedPowerData;
	/// <summary>
	/// Enemy the trail last exploded on; Explode sets it, and ChainLigthningAttack chains from it
	/// to pick the next target.
	/// </summary>
	CharacterController							m_PreviousEnemyTargeting;
	CharacterController							m_CurrentEnemyTargeting;
	/// <summary>
	/// Keeps Explode from hitting the same target twice; OrientChainLight clears it whenever a new
	/// target is aimed at.
	/// </summary>
	bool										m_AlreadyExplode = false;
	
	const float									SLOW_TIME = .3f;
	const float									NORMAL_TIME = 1f;
	const float									MAX_PROXIMITY = 3f;
	float										m_BeamSpeedInternalTimer = 0;
	bool										m_HaveChargePower;
	
	/// <summary>
	/// Time scale the power wants while running, so OnGameResumed can restore it after OnGamePaused
	/// set Time.timeScale to 0.
	/// </summary>
	float m_TimeScale = 1f;
	/// <summary>
	/// Set when the chain runs out of targets; Update then runs StopAllEffect once, after waiting
	/// for the game to be unpaused.
	/// </summary>
	bool m_StopThePower;
	bool m_AllEffectStopped;
	
	GameObject									m_Aura;
	GameObject									m_Trail;
	/// <summary>
	/// Targets already picked, passed to the next-target search; while it is empty, the next strike
	/// is treated as the first.
	/// </summary>
	List<CharacterController>					m_EnemiesAlreadyTouched;
	ParalyzedEffect 							m_effect = null;
	
	#region powerMethod
	public override void Cast()
	{
		m_TypedPowerData = PowerUtil.GetPowerData(EPower.BEAM_JUMP) as BeamJumpData;
		SetPowerData(m_TypedPowerData);
		mCaster.CastPower(EPower.BEAM_JUMP, UnleashPower);
	}

	public override void UnleashPower () 
	{
		base.UnleashPower();
		MonoSingleton<CombatManager>.Instance.GamePaused  += OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;
		
		MonoSingleton<AudioManager>.Instance.PlaySound("BeamJump_Loop_SFX");
		m_EnemiesAlreadyTouched = new List<CharacterController>();
		// The aura starts fading before the power ends, earlier by 1.3 times the particle fade
		// wait.
		float time = m_TypedPowerData.Duration - m_TypedPowerData.m_WaitingTimeFadeParticules * 1.3f;
		m_Aura = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXActivate, mCaster.transform.position, Vector3.zero, m_TypedPowerData.Duration, "Power", time).gameObject;
		// Passing true disables the caster's physics for the whole power; StopAllEffect turns it
		// back on.
		ChangeKnightTargetingVisibility(true);
		ParalizeKnightDuringCast();
		StartCoroutine(ChargeExplosion());
	}
	
	void ChangeKnightTargetingVisibility(bool aIsInvisible)
	{
		if(aIsInvisible)
		{
			mCaster.DisablePhysics();
		}
		else
		{
			mCaster.EnablePhysics();
		}
	}

	void ParalizeKnightDuringCast()
	{
		// The paralysis lasts the full power duration; if AddStatusEffect returns null, nothing is
		// initialised and StopAllEffect has nothing to end.
		m_effect = mCaster.AddStatusEffect<ParalyzedEffect>(false);
		if(m_effect != null)
		{
			StatusEffectData data = new StatusEffectData();
			data.m_Duration = m_TypedPowerData.Duration;
			data.m_StatusClass = typeof(ParalyzedEffect);
			m_effect.Init(data);
		}
	}
	#endregion
	
	void Update()
	{
		// Until the charge completes nothing happens here; after m_HaveChargePower is set, targets
		// are chosen on a timer and the trail moves every frame.
		if(!m_StopThePower)
		{			
			if(m_HaveChargePower)
			{
				UpdateBeamSpeedManager();
				UpdateTrailFX();
			}
		}
		else if(!m_AllEffectStopped && !MonoSingleton<CombatManager>.Instance.IsGamePaused())
		{
			StopAllEffect();
			m_AllEffectStopped = true;
		}
	}
	
	void UpdateBeamSpeedManager()
	{
		// Unscaled time keeps the strike rhythm unaffected by the 0.3 slow motion: with
		// m_PowerSpeed 0.5, a new target is chosen about every half real second.
		m_BeamSpeedInternalTimer += Time.unscaledDeltaTime;
		
		if(m_BeamSpeedInternalTimer > m_TypedPowerData.m_PowerSpeed)
		{
			m_BeamSpeedInternalTimer = 0;
			ChainLigthningAttack();
		}
	}
	
	void UpdateTrailFX()
	{
		if(m_CurrentEnemyTargeting != null)
		{
			// The trail moves a fixed m_TrailSpeed units per frame toward a point one unit above
			// the target, so its speed follows the frame rate, not elapsed time.
			m_Trail.transform.position = Vector3.MoveTowards(m_Trail.transform.position, m_CurrentEnemyTargeting.transform.position + Vector3.up, m_TypedPowerData.m_TrailSpeed);
			
			// Arrival is measured to the target's pivot rather than the raised point; anything
			// closer than 3 units counts.
			if(Vector3.Distance(m_Trail.transform.position, m_CurrentEnemyTargeting.transform.position) < MAX_PROXIMITY && !m_AlreadyExplode)
			{
				Explode();
				m_AlreadyExplode = true;
			}
		}
	}
	
	void StopAllEffect()			
	{
		ChangeKnightGeoVisibility(false);
		// Also stored in m_TimeScale so a later resume does not bring slow motion back.
		Time.timeScale = NORMAL_TIME;
		m_TimeScale = Time.timeScale;
		
		ChangeKnightTargetingVisibility(false);
		
		MonoSingleton<AudioManager>.Instance.StopSound("MovingToEnemy");
		
		if(m_effect != null)
		{
			m_effect.EndEffect();
		}
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_Aura);
	}
	
	void OnGamePaused()
	{
		// Freezes time during a pause; OnGameResumed restores m_TimeScale, which is 0.3 during the
		// chain and 1 after StopAllEffect.
		Time.timeScale = 0;
	}
	
	void OnGameResumed()
	{
		Time.timeScale = m_TimeScale;
	}
	
	IEnumerator ChargeExplosion ()
	{
		// WaitForSeconds runs on scaled time, so a pause with scale 0 also delays the charge.
		yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeBeforePowerIsCharged);
		
		MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXTakeOff, mCaster.transform.position, Vector3.zero, 5f, "Power");
		m_HaveChargePower = true;
		
		ChangeKnightGeoVisibility(true);
		Time.timeScale = SLOW_TIME;
		m_TimeScale = Time.timeScale;
	}
	
	void ChangeKnightGeoVisibility(bool aIsInvisible)
	{
		KnightController knightController = mCaster.GetComponent<KnightController>();
		knightController.SetVisible(!aIsInvisible);
	}
	
	void ChainLigthningAttack()
	{
		// A tick with no enemy in range of the caster does nothing, and the power keeps waiting
		// for targets.
		List<CharacterController> enemyToCheck = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_TypedPowerData.m_PowerRange);
		if(enemyToCheck.Count > 0)
		{
			if(m_EnemiesAlreadyTouched.Count == 0)
			{
				// The first strike picks a random enemy in range and aims the trail from the
				// caster.
				m_CurrentEnemyTargeting = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, m_TypedPowerData.m_PowerRange);
				OrientChainLight(mCaster, m_CurrentEnemyTargeting);
			}
			else
			{
				// Later strikes search from m_PreviousEnemyTargeting with the touched list; a null
				// result ends the chain, unless the game is paused, in which case the next tick
				// tries again.
				m_CurrentEnemyTargeting = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_PreviousEnemyTargeting, m_EnemiesAlreadyTouched);
				
				if(m_CurrentEnemyTargeting != null)
				{
					OrientChainLight(m_PreviousEnemyTargeting, m_CurrentEnemyTargeting);
				}
				else if(!MonoSingleton<CombatManager>.Instance.IsGamePaused())
				{
					// From now on, Update calls StopAllEffect once, when the game is not paused.
					m_StopThePower = true;
				}
			}
			
			m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);
		}
	}
	
	void OrientChainLight(CharacterController aBasePosition, CharacterController aTarget)
	{
		if(m_Trail == null)
		{
			// The trail is spawned once, at the first strike's origin, and reused; later targets
			// only turn it.
			m_Trail = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FXTrail, aBasePosition.transform.position, Vector3.zero, 3f, "Power", 1f).gameObject;
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("MovingToEnemy", m_Trail.transform, 1f, 500f);
		}
		
		Quaternion quat = Quaternion.LookRotation(aTarget.transform.position - aBasePosition.transform.position);
		m_Trail.transform.rotation = quat;
		
		// Re-arms Explode for the new target.
		m_AlreadyExplode = false;
	}
	
	void Explode()
	{
		if(m_CurrentEnemyTargeting != null)
		{
			// Keeping the last non-null target leaves both the hit and the next chain origin set.
			m_PreviousEnemyTargeting = m_CurrentEnemyTargeting;
		}
		
		MonoSingleton<GameAudioManager>.Instance.Play3DSound("Explode", m_PreviousEnemyTargeting.transform.position, 1f, 500f);
		// Damage comes from the flat base plus the attack power percent, and the hit is flagged as
		// weak.
		HitData hitData 	= 	new HitData(GetDamage(m_TypedPowerData.m_FlatBaseDamage, m_TypedPowerData.m_AttackPowerPercent), mCaster, m_TypedPowerData.PowerColor);
		hitData.HitFX 		= 	m_TypedPowerData.m_FXExplode;
		hitData.FxPoolName 	= 	"Power";
		hitData.HitStrength = 	EHitStrength.WEAK;
		
		m_PreviousEnemyTargeting.ReceiveHit(hitData);
	}

	override protected void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		
		MonoSingleton<CombatManager>.Instance.GamePaused  -= OnGamePaused;
		MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;
		
		MonoSingleton<AudioManager>.Instance.StopSound("BeamJump_Loop_SFX", 2);
		// When m_StopThePower is already set, Update handles the cleanup, so it is skipped here to
		// avoid running it twice.
		if(m_StopThePower == false)
		{
			StopAllEffect();
		}
		
		// call this at the end of the power to make sure PowerController will know that we are done with this power
		OnPowerDone();
	}
}
