/*
 * Fired as a straight projectile, it explodes on its first hit. The explosion plays an impact
 * effect and sound, damages each KnightController within the radius with a linear falloff, and
 * returns the object to the "CombatSpecific" pool. Init must run before the hit, because the
 * radius, damage, thrower and effect all come from it.
 */
using UnityEngine;
using FrimaEngine;

public class FlamaChargedAttack : DirectProjectile 
{
	int m_AOEMaxDamage;
	float m_AOERadius;
	CharacterController mCharacter;
	RData m_ImpactRData;

	public void Init(int aAOEMaxDamage, float aAOERadius, CharacterController aCharacter, RData aImpactRData)
	{
		m_AOEMaxDamage = aAOEMaxDamage;
		m_AOERadius = aAOERadius;
		mCharacter = aCharacter;
		m_ImpactRData = aImpactRData;
	}

	/// <summary>
	/// Only forwards to the base class; the override adds no behaviour of its own.
	/// </summary>
	public override void Shoot (Vector3 aDirection, float aSpeed)
	{
		
		base.Shoot(aDirection, aSpeed);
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
		MonoSingleton<AudioManager>.Instance.PlaySound("Flama_LaserBeamBallHit_SFX", explosionFx.transform, 1f, 0f);

		Collider[] cols = Physics.OverlapSphere(transform.position, m_AOERadius, (int)LayerMaskConstants.KNIGHT);
		for(int i = 0; i < cols.Length; ++i)
		{
			KnightController kc = cols[i].GetComponent<KnightController>();
			if(kc != null)
			{
				float distFromHit = (cols[i].transform.position - transform.position).magnitude;
				// Damage falls linearly with distance from the blast centre: with 30 max damage
				// and radius 3, a knight 1.5 away takes round(30 * 0.5) = 15.
				int damage = Mathf.RoundToInt(m_AOEMaxDamage * (1f - distFromHit / m_AOERadius));
				kc.ReceiveHit(new HitData(damage, mCharacter, EPowerColor.NONE));
			}
		}
		// The object is pooled only after every knight in range has been hit.
		Kill();
	}
}
