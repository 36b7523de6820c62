/*
 * Fireball thrown by Jestro. Init stores the damage and optional burn settings and zeroes the
 * motion. Shoot enables the collider and launches the fireball. OnHit damages a struck knight,
 * plays sound and impact FX, optionally adds a burn status, then pools itself through Kill. A hit
 * on anything without a KnightController pools it immediately with no damage.
 */
using FrimaEngine;
using UnityEngine;


public class JestroFireProjectile : DirectProjectile
{
	public Collider m_Collider;

	private bool mAddBurnEffect;

	private int mDamage = 1;

	private float mBurnDuration = 10f;

	private float mBurnHitFrequency = 2f;

	private int mDamagePerHit = 1;

	private CharacterController mJestro;

	public void Init(bool aBurnEffect, int aDamage, int aDamagePerHit, float aBurnDuration, float aBurnFrequency, CharacterController aJestro)
	{
		this.mJestro = aJestro;
		this.mAddBurnEffect = aBurnEffect;
		this.mDamage = aDamage;
		this.mDamagePerHit = aDamagePerHit;
		this.mBurnDuration = aBurnDuration;
		this.mBurnHitFrequency = aBurnFrequency;
		// Speed and velocity are zeroed so a reused projectile stays still until Shoot launches
		// it.
		this.m_Speed = 0f;
		this.m_RigidBody.velocity = Vector3.zero;
	}

	protected override void OnHit(Collider aOther)
	{
		KnightController component = aOther.gameObject.GetComponent<KnightController>();
		if (component == null)
		{
			this.Kill();
			return;
		}
		MonoSingleton<AudioManager>.Instance.PlaySound("Hit_Fireball", component.gameObject.transform.position, null, 1f, 0f, 0f);
		component.ReceiveHit(new HitData(this.mDamage, this.mJestro, EPowerColor.NONE));
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIREBALL_IMPACT, component.transform.position, Vector3.forward, 2f, "CombatSpecific", -1f, false);
		if (this.mAddBurnEffect)
		{
			// AddStatusEffect can return null; then no burn is set up, but the hit damage above
			// has already been applied.
			BurnEffect burnEffect = component.AddStatusEffect<BurnEffect>(false);
			if (burnEffect != null)
			{
				BurnStatusData burnStatusData = new BurnStatusData();
				// Burn values come from Init; with phase one defaults that is a hit every 0.8 s
				// for 4 s.
				burnStatusData.HitFrequency = this.mBurnHitFrequency;
				burnStatusData.DamagePerHit = this.mDamagePerHit;
				burnStatusData.m_Duration = this.mBurnDuration;
				burnStatusData.m_StatusClass = typeof(BurnEffect);
				burnStatusData.PoolName = "CombatSpecific";
				burnEffect.Init(burnStatusData);
			}
		}
		this.Kill();
	}

	public override void Shoot(Vector3 aDirection, float aSpeed)
	{
		this.m_Collider.enabled = true;
		base.Shoot(aDirection, aSpeed, 5f);
	}

	public override void Kill()
	{
		// When the object is already inactive in the hierarchy, Kill does nothing, so the collider
		// and the pool are left untouched.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		this.m_Collider.enabled = false;
		MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, "CombatSpecific");
	}
}
