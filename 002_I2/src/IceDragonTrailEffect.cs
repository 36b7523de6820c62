/*
 * Runs the ice dragon trail left behind the caster. Enemies inside lose the speed and dealt-damage
 * modifiers for as long as they stay in it. When the effect ends, spikes rise at every dropped
 * collider and shatter after a delay. EffectDone only starts the SpawnSpikes coroutine, and
 * base.EffectDone waits until that coroutine's end, so the effect stays alive through both damage
 * passes.
 */
using System.Collections;
using UnityEngine;
using FrimaEngine;

public class IceDragonTrailEffect : TrailEffect
{
	private IceDragonData m_Data;
	private float m_AttackModifier;
	private float m_SpeedModifier;
	private int m_SpikeRiseDamage;
	private int m_SpikeShatterDamage;

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);

        IceDragonTrailEffectData data = aData as IceDragonTrailEffectData;

        m_SpikeRiseDamage = data.m_SpikeRiseDamage;
		m_SpikeShatterDamage = data.m_SpikeShatterDamage;
		m_SpeedModifier = data.m_SpeedModifier;
		m_AttackModifier = data.m_AttackModifier;
		// Set after base.Init, so this value holds over anything base.Init assigns.
		m_MinDistBetweenDrops = 0.05f;
		m_Data = PowerUtil.GetPowerData(EPower.ICE_DRAGON) as IceDragonData;

		ParticleLifetimeOverDuration[] particlesDuration = mTrailFX.GetComponentsInChildren<ParticleLifetimeOverDuration>();
		for (int i = particlesDuration.Length - 1; i >= 0; i--)
		{
			// Particles live 5 seconds past the effect; for example, an 8 second duration gives
			// 13.
			particlesDuration[i].SetLifeTimeDuration(aData.m_Duration + 5f);
		}
	}

	protected override void ColliderDropped(TrailCollider aCollider)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("IceDragon_Footstep_SFX", transform, 1f, 0f, 0f);
	}

	protected override void CharacterEnteredTrail(CharacterController aEnemy)
	{
		aEnemy.ChangeMoveSpeed(-m_SpeedModifier);
		aEnemy.AddDealtDamageMultiplier(-m_AttackModifier);
	}

	/// <summary>
	/// Adds back exactly what CharacterEnteredTrail removed, since both read the same fields set
	/// once in Init.
	/// </summary>
	protected override void CharacterLeavedTrail(CharacterController aEnemy)
	{
		aEnemy.ChangeMoveSpeed(m_SpeedModifier);
		aEnemy.AddDealtDamageMultiplier(m_AttackModifier);
	}

	protected override void EffectDone()
	{
		// Started by name, so renaming SpawnSpikes breaks this call without any compile error.
		StartCoroutine("SpawnSpikes");
		StopDroppingColliders();
	}

	protected IEnumerator SpawnSpikes()
	{
		HitData hit = new HitData(m_SpikeRiseDamage, m_Parent, EPowerColor.NONE);
		hit.HitStrength = EHitStrength.STRONG;

		// Handles one collider per step with 0.05 s between them, so 20 colliders take about one
		// second. An enemy within 2 units of several colliders is hit once per collider, and every
		// hit reuses the same HitData.
		for (int i = 0; i < mColliderList.Count; i++) 
		{
			Vector3 colliderPos = mColliderList[i].transform.position;
			MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FX_IceSpikes, colliderPos, Vector3.forward, 3, "Power");
			MonoSingleton<AudioManager>.Instance.PlaySound("Spawn_Spikes", 1f, 0f, 0f);

			Collider[] enemies = Physics.OverlapSphere(colliderPos, 2, (int)m_HitLayer);
			for (int j = enemies.Length - 1; j >= 0; j--)
			{
				enemies[j].GetComponent<CharacterController>().ReceiveHit(hit);
			}
			
			yield return new WaitForSeconds(0.05f);
		}

		// The shatter pass repeats the same sphere test with shatter damage but plays no FX or
		// sound.
		yield return new WaitForSeconds(m_Data.m_DelayForShatterDamage);

		hit = new HitData(m_SpikeShatterDamage, m_Parent, EPowerColor.NONE);
		hit.HitStrength = EHitStrength.STRONG;

		for (int i = 0; i < mColliderList.Count; i++) 
		{
			Vector3 colliderPos = mColliderList[i].transform.position;
			
			Collider[] enemies = Physics.OverlapSphere(colliderPos, 2, (int)m_HitLayer);
			for (int j = enemies.Length - 1; j >= 0; j--)
			{
				enemies[j].GetComponent<CharacterController>().ReceiveHit(hit);
			}
			
			yield return new WaitForSeconds(0.05f);
		}

		// Ends the effect only after both passes have used mColliderList.
		base.EffectDone();

		yield break;
	}
}
