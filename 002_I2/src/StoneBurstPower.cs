/*
 * Runs the stone burst power. On unleash it plays the activation FX at the caster and spawns
 * m_NbOfPulses ground pulses and explosion objects, evenly spaced on a circle around the caster.
 * After m_ExplosionCooldown seconds two coroutines run side by side: one damages and stuns enemies
 * near each explosion, the other sinks the explosion objects and stops their particles.
 * ManagePowerDone stops both coroutines, forces the power done and returns the activation FX to
 * the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoneBurstPower : Power 
{
	#region Class & Subclass Variables

	private const string ACTIVATION_SOUND 	= "StoneBurst_SFX";
	private const string EXPLOSION_SOUND 	= "StoneBurst_Explosion_SFX";

	private const float EXPLOSION_DELAY		= 1F;
	private const float MELTING_SPEED 		= 4f;

	private GameObject m_ActivationGO;
	private StoneBurstData m_PowerData;
	private GameObject [] m_ExplosionsGOArray = new GameObject [5];
	#endregion


	#region Main Methods
	public override void Cast()
	{
		m_PowerData = PowerUtil.GetPowerData(EPower.STONE_BURST) as StoneBurstData;

		SetPowerData(m_PowerData);
		// Resized to the pulse count before UnleashPower fills it, so that every loop over it
		// matches the data.
		m_ExplosionsGOArray = new GameObject [m_PowerData.m_NbOfPulses];

		mCaster.CastPower( EPower.STONE_BURST , UnleashPower );
	}

	public override void UnleashPower()
	{
		base.UnleashPower ();

		m_ActivationGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ActivationFX, mCaster.transform.position).gameObject;

		SpawnAllBursts();
	}
	#endregion


	#region FXs Stuffs
	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		base.ManagePowerDone (a_IsPowerCanceled);

		StopAllCoroutines();

		FrimaEngine.MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);

		FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(m_ActivationGO, "Power");

		OnPowerDone ();
	}

	private void SpawnAllBursts()
	{
		// With 5 pulses the step is 2π/5 ≈ 1.257 rad (72°). The random start angle turns the whole
		// ring on each cast.
		float tAngleStep 	= (Mathf.PI * 2f) / m_PowerData.m_NbOfPulses;
		float tStartAngle	= Random.Range (0f, Mathf.PI * 2f);

		for(int i = 0; i < m_PowerData.m_NbOfPulses; i++)
		{
			// The point starts on a unit circle in the XZ plane, is scaled by m_CircleRadius
			// (default 8) and is then moved to the caster's position.
			Vector3 tPos 	= new Vector3(Mathf.Cos(tAngleStep * i + tStartAngle), 0f, Mathf.Sin(tAngleStep * i + tStartAngle));
			tPos 			*= m_PowerData.m_CircleRadius;
			tPos 			+= mCaster.transform.position;
          
			FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_GroundPulseFX, tPos, Vector3.zero, m_PowerData.m_ExplosionCooldown);

			m_ExplosionsGOArray[i] = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_PowerData.m_ExplosionFX, tPos, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules).gameObject;
			SlowAnimation(m_ExplosionsGOArray[i]);
		}

		StartCoroutine(Melt());
		StartCoroutine(ApplyDamage());
	}

	private IEnumerator ApplyDamage()
	{
		yield return new WaitForSeconds(m_PowerData.m_ExplosionCooldown);

		for(int i = 0; i < m_ExplosionsGOArray.Length; i++)
		{
			// An enemy in range of two explosions is found twice, so it is hit and stunned twice.
			List<CharacterController> tEnemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position, m_PowerData.m_ExplosionDiameter, null, 65536);
			
			foreach(CharacterController lEnemy in tEnemiesToHit)
			{
				HitData hitData = new HitData( GetDamage (m_PowerData.m_FlatDamageExplosion, m_PowerData.m_ExplosionAttackPercent ), mCaster, m_PowerData.PowerColor );
				lEnemy.ReceiveHit(hitData);
				
				ApplyStun( lEnemy );
			}
		}
	}
	
	private IEnumerator Melt()
	{
		yield return new WaitForSeconds(m_PowerData.m_ExplosionCooldown);
		
		// The timer runs from W down to -W, where W is m_WaitingTimeFadeParticules, so sinking
		// lasts 2W seconds. At MELTING_SPEED 4 each object sinks 0.25 units per second; for
		// example, W = 1 gives 0.5 units.
		float meltingTimer = m_PowerData.m_WaitingTimeFadeParticules;

		while(meltingTimer > -m_PowerData.m_WaitingTimeFadeParticules)
		{
			meltingTimer -= Time.deltaTime;

			for(int i = 0; i < m_ExplosionsGOArray.Length; i++)
			{
				FrimaEngine.MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ExplosionsGOArray[i]);
				Vector3 tLocalPos = m_ExplosionsGOArray[i].transform.position;
				tLocalPos.y -= Time.deltaTime / MELTING_SPEED;
				m_ExplosionsGOArray [i].transform.position = tLocalPos;
			}

			yield return null;
		}

	}
	#endregion


	#region Other Methods
	private void ApplyStun( CharacterController aEnemy )
	{
		StunnedEffect lSlowedEffect = aEnemy.AddStatusEffect<StunnedEffect>() ;
		StatusEffectData lSlowedData = new StatusEffectData();

		// The stun is configured only when AddStatusEffect returns an effect, and its duration
		// passes through GetEffect.
		lSlowedData.m_Duration = GetEffect(m_PowerData.m_StunDuration);
		lSlowedData.m_StatusClass = typeof(StunnedEffect);

		if( lSlowedEffect != null )
		{
			lSlowedEffect.Init( lSlowedData );
		}
	}

	private void SlowAnimation(GameObject aObj)
	{
		// Enumerating an Animation yields its AnimationStates. Only the first Animation found in
		// the children gets m_PopAnimSpeedMultiplier (default 0.3).
		foreach(AnimationState state in aObj.GetComponentInChildren<Animation>())
		{
			state.speed = m_PowerData.m_PopAnimSpeedMultiplier;
		}
	}
	#endregion
}
