/*
 * Straight projectile that explodes on its first hit. The explosion plays an effect and sound,
 * damages each KnightController in its radius and returns the object to the pool. The falloff is
 * softened by m_FireballAOEDmgBoost, which is read from the FlamaData given to Init. Init must
 * therefore run before any hit.
 */
using UnityEngine;
using FrimaEngine;

public class FlamaFireball : DirectProjectile {

	int m_AOEMaxDamage;
	float m_AOERadius;
	CharacterController mCharacter;
	RData m_ImpactRData;
	FlamaData m_FlamaData;
	/// <summary>
	/// Scratch value, overwritten for each knight in Explode.
	/// </summary>
	float m_AOEDamageReduction;

    public void Init(int aAOEMaxDamage, float aAOERadius, CharacterController aCharacter, RData aImpactRData, FlamaData aData)
	{
		m_AOEMaxDamage = aAOEMaxDamage;
		m_AOERadius = aAOERadius;
		mCharacter = aCharacter;
		m_ImpactRData = aImpactRData;
		m_FlamaData = aData;
	}
	
	protected override void OnHit (Collider aOther)
	{
		Explode();
	}

	public override void Kill ()
	{
		MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
	}

	void Explode()
	{
        GameObject explosionFx = MonoSingleton<FXManager>.Instance.PlayFX(m_ImpactRData, transform.position, Vector3.forward, 2f, "CombatSpecific").gameObject;
        MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireBall_Explosion_SFX", explosionFx.transform, 1f, 0f);

		Collider[] cols = Physics.OverlapSphere(transform.position, m_AOERadius, (int)LayerMaskConstants.KNIGHT);
		for(int i = 0; i < cols.Length; ++i)
		{
			KnightController kc = cols[i].GetComponent<KnightController>();
			if(kc != null)
			{
				float distFromHit = (cols[i].transform.position - transform.position).magnitude;

				if (m_FlamaData.m_FireballAOEDmgBoost != 0)
				{
					// Example: radius 2, boost 5, max 20, knight 2 away: reduction 2 / 10 = 0.2,
					// damage round(16) = 16.
					m_AOEDamageReduction = distFromHit / (m_AOERadius*m_FlamaData.m_FireballAOEDmgBoost);
				}
				else
				{
					// A boost of 0 would divide by zero, so the full reduction is used instead,
					// giving 0 damage.
					m_AOEDamageReduction = 1;
				}

				int damage = Mathf.RoundToInt(m_AOEMaxDamage * (1f - m_AOEDamageReduction));
				kc.ReceiveHit(new HitData(damage, mCharacter, EPowerColor.NONE));
			}
		}
		Kill();
	}
}
