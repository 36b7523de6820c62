/*
 * Dark projectile thrown by Jestro. When it touches a knight, it deals the damage set in Init and
 * plays impact sound and FX. It then knocks the knight back with force 15 along the direction it
 * was travelling, and pools itself. Colliders without a KnightController are ignored by OnHit.
 */
using FrimaEngine;
using UnityEngine;


public class JestroLifeLeechProjectile : DirectProjectile
{
	public Collider m_Collider;

	private int mDamage = 3;

	private Jestro mJestro;

	public void Init(Jestro aJestro, int aDamage)
	{
		this.mJestro = aJestro;
		this.m_Speed = 0f;
		this.m_RigidBody.velocity = Vector3.zero;
		this.mDamage = aDamage;
	}

	protected override void OnHit(Collider aOther)
	{
		KnightController component = aOther.gameObject.GetComponent<KnightController>();
		if (component != null)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Hit_DarkEnergy_Ball", component.transform.position, null, 1f, 0f, 0f);
			component.ReceiveHit(new HitData(this.mDamage, this.mJestro, EPowerColor.NONE));
			MonoSingleton<FXManager>.Instance.PlayFX(EFX.DARK_PROJECTILE_IMPACT, component.transform.position, Vector3.forward, 2f, "CombatSpecific", -1f, false);
			component.KnockBack(this.m_Direction.normalized, 15f);
			this.Kill();
		}
	}

	public override void Shoot(Vector3 aDirection, float aSpeed)
	{
		this.m_Collider.enabled = true;
		base.Shoot(aDirection, aSpeed, 5f);
	}

	public override void Kill()
	{
		// Kill does nothing when the object is already inactive in the hierarchy.
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		this.m_Collider.enabled = false;
		MonoSingleton<FXManager>.Instance.AddToPool(base.gameObject, "CombatSpecific");
	}
}
