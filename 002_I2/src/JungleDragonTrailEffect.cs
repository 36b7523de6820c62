/*
 * Runs the jungle dragon trail. Each enemy entering it gets a poison tagged with this effect's
 * game object, and that poison ends when they leave. The third poison hit immobilizes the enemy
 * and spawns vines. When the effect ends, it stops dropping colliders and waits 3 more seconds
 * before base.EffectDone.
 */
using System.Collections;
using UnityEngine;
using FrimaEngine;

public class JungleDragonTrailEffect : TrailEffect
{

	private JungleDragonData m_Data;
	private int m_PoisonDamage;

	public override void Init(StatusEffectData aData)
	{
		m_Data = PowerUtil.GetPowerData(EPower.JUNGLE_DRAGON) as JungleDragonData;

		JungleDragonTrailEffectData a_Data = aData as JungleDragonTrailEffectData;

		m_PoisonDamage = a_Data.m_PoisonDamage;

		base.Init(aData);

		ParticleLifetimeOverDuration[] particlesDuration = mTrailFX.GetComponentsInChildren<ParticleLifetimeOverDuration>();
		for (int i = particlesDuration.Length - 1; i >= 0; i--)
		{
			// Particles live 2 seconds past the effect; for example, a duration of 8 gives 10.
			particlesDuration[i].SetLifeTimeDuration(aData.m_Duration + 2f);
		}
	}

	protected override void ColliderDropped(TrailCollider aCollider)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("JungleDragon_Footstep_SFX", transform, 1f, 0f, 0f);
	}

	protected override void CharacterEnteredTrail(CharacterController aEnemy)
	{
		PoisonEffect pEffect = aEnemy.GetComponent<PoisonEffect>();
		// Skips enemies already carrying poison from this trail, so re-entry does not stack a
		// second poison; only the first PoisonEffect found on the enemy is checked.
		if (pEffect && pEffect.Caster == gameObject)
			return;

		PoisonEffect poisonEffect = aEnemy.AddStatusEffect<PoisonEffect>(false);

		if (poisonEffect != null) 
		{
			PoisonStatusData poisonData = new PoisonStatusData();
			poisonData.HitFrequency = m_Data.m_PoisonHitFrequency;
			poisonData.m_DamageColor = m_Data.PowerColor;
			poisonData.DamagePerHit = m_PoisonDamage;
			poisonData.m_Caster = gameObject;

			// Each poison reports its hit count to PoisonHitCallback.
			poisonEffect.OnHitCallback += PoisonHitCallback;
			poisonEffect.Init(poisonData);
		}
	}

	protected override void CharacterLeavedTrail(CharacterController aEnemy)
	{
		PoisonEffect pEffect = aEnemy.gameObject.GetComponent<PoisonEffect>();
		if (pEffect != null && pEffect.Caster == gameObject)
		{
			pEffect.EndEffect();
		}
	}

	private void PoisonHitCallback(int aNbHit, CharacterController aCharacterController)
	{
		// Fires only when the count equals 3, so later hits of the same poison do not paralyze
		// again.
		if (aNbHit == 3)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("JungleDragon_Vine_SFX", transform, 1f, 0f, 0f);

			ParalyzedEffect paralyze = aCharacterController.AddStatusEffect<ParalyzedEffect>(false);

			if (paralyze != null)
			{
				StatusEffectData paralyzeData = new StatusEffectData();
				paralyzeData.m_Duration = m_Data.m_ImmobilizeDuration;
				paralyzeData.m_StatusClass = typeof(ParalyzedEffect);
				
				paralyze.Init(paralyzeData);
			}

            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_VineFX, aCharacterController.transform.position, Vector3.zero, 4, "Power");
		}
	}

	protected override void EffectDone()
	{
		StopDroppingColliders();

        StartCoroutine(StopTrailProperly());
	}

    private IEnumerator StopTrailProperly()
    {
        // The trail lingers 3 seconds after colliders stop dropping.
        yield return new WaitForSeconds(3f);

        base.EffectDone();
    }
}
