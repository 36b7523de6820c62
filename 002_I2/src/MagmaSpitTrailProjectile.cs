/*
 * A pooled floor trail that slides along the ground and damages every HitableObject it touches
 * without removing itself on hit. Init turns its visual on and OnEnterPool turns it off.
 */
using UnityEngine;
using FrimaEngine;

public class MagmaSpitTrailProjectile : Projectile
{
    public GameObject m_Trail;

    private CharacterController mThrower;
    private int mProjectileDamage;

    public void Init(CharacterController aThrower, int aProjectileDamage)
    {
        m_Trail.SetActive(true);
        mThrower = aThrower;
        mProjectileDamage = aProjectileDamage;
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
    {
        // Velocity is start minus end, so with SpawnTrail's points, impact (0,0.3,3) and end
        // (0,0.3,-9), it moves at (0,0,12), away from the spitter.
        GetComponent<Rigidbody>().velocity = aFrom - aTarget;
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject lHitable = aOther.gameObject.GetComponent<HitableObject>();
        if (lHitable != null)
        {
            lHitable.ReceiveHit(new HitData(mProjectileDamage, mThrower, EPowerColor.NONE));
        }
    }

    public override void OnEnterPool()
    {
        m_Trail.SetActive(false);

        base.OnEnterPool();
    }

    public override void Bounce(Vector3 aDirection)
    {
        GetComponent<Rigidbody>().velocity = aDirection * 20;
    }

    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(this.gameObject, "CombatSpecific");
    }
}
