/*
 * Damage-over-time effect whose hits may also poison the host. GiveHit rolls against the stored
 * chance; on success, if the host has no PoisonEffect yet, it adds one built from the poison
 * settings. The normal hit is dealt afterwards whether or not poison was applied.
 */
using UnityEngine;

public class PoisonDamageOverTimeEffect : DamageOverTimeEffect
{
	private float mChanceToApplyPoison;
	private float m_PoisonDamage;
	private float m_PoisonHitFrequency;
	private float m_PoisonDuration;

	public override void Init(StatusEffectData aStatusData)
	{
		base.Init(aStatusData);

		PoisonDamageOverTimeData data = (PoisonDamageOverTimeData)aStatusData;
		mChanceToApplyPoison = data.m_ChanceToApplyPoison;
		m_PoisonHitFrequency = data.m_PoisonHitFequency;
		m_PoisonDamage = data.m_PoisonDamage;
		m_PoisonDuration = data.m_PoisonDuration;

	}

	protected override void GiveHit(HitData aHitData )
	{
		// A chance of 0.25 poisons on about one hit in four; a chance of 0 never does.
		if (Random.Range (0f, 1f) < mChanceToApplyPoison )
		{
			PoisonEffect something = m_Controller.gameObject.GetComponent (typeof(PoisonEffect)) as PoisonEffect;
			// An existing PoisonEffect is neither refreshed nor stacked; a new one is added only
			// when none is present.
			if (something == null)
			{
				PoisonEffect poisonEffect = m_Controller.AddStatusEffect<PoisonEffect>(false);
				if( poisonEffect != null )
				{
					PoisonStatusData poisonStatusData = new PoisonStatusData();
					poisonStatusData.HitFrequency = m_PoisonHitFrequency;
					poisonStatusData.DamagePerHit = m_PoisonDamage;
					poisonStatusData.m_Duration = m_PoisonDuration;
					poisonStatusData.m_StatusClass = typeof( PoisonEffect);
					poisonStatusData.m_Caster = gameObject;
					poisonEffect.Init(poisonStatusData);
				}
			}
		}
		base.GiveHit( aHitData );
	}
}
