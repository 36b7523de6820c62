/*
 * A pooled magma ball that flies on a 60 degree ballistic arc from a chimney to a landing point.
 * It damages any HitableObject it touches and plays an impact effect when it hits something or
 * falls to height 0. Init must run before Shoot, since it loads the FX data and starts the ground
 * check; Kill returns the object to the pool and stops that check.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class MagmaEruptProjectile : Projectile
{
    public GameObject m_Trail;

    private MagmaClapperData mData;
    private CharacterController mThrower;

    private int mProjectileDamage;
    private int mPoolDamage;

    public void Init(CharacterController aThrower, int aProjectileDamage)
    {
        mThrower = aThrower;
        mData = EEnemyMap.GetValue(EEnemy.MAGMA_CLAPPER).target as MagmaClapperData;
        mProjectileDamage = aProjectileDamage;

        StartCoroutine("LookForGround");
    }

    public void Shoot(Vector3 aTarget, Vector3 aFrom, float aLifetime)
    {
        m_Trail.SetActive(true);
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
    }

    //Curvature is based on http://forum.unity3d.com/threads/ballistic-instantiated-prefabs-if-i-shoot-them-at-my-feet-they-land-me.176754/#post-1903624
    Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom)
    {
        // Uses the range formula v = sqrt(d·g / sin 2a) at a 60 degree launch, with d widened by
        // h/tan a for a height difference; for a level 10 unit throw under gravity 9.81, sin 120°
        // is 0.866 and the speed is about 10.6.
        Vector3 dir = aTarget - aFrom;
        float h = dir.y;
        dir.y = 0;
        float dist = dir.magnitude;
        //+value makes it go higher in an arc but unwanted in this context
        float a = 60f * Mathf.Deg2Rad;
        dir.y = dist * Mathf.Tan(a);
        dist += h / Mathf.Tan(a);

        //calculate gravity
        Vector3 grav = Physics.gravity;
        FakeGravity fakeGrav = GetComponent<FakeGravity>();
        if (fakeGrav != null)
        {
            // FakeGravity shifts the vertical gravity before its magnitude is taken.
            grav.y += fakeGrav.Strength;
        }

        // calculate velocity
        float vel = Mathf.Sqrt(dist * grav.magnitude / Mathf.Sin(2 * a));
        return vel * dir.normalized;
    }

    protected override void OnHit(Collider aOther)
    {
        HitableObject lHitable = aOther.gameObject.GetComponent<HitableObject>();
        if (lHitable != null)
        {
            lHitable.ReceiveHit(new HitData(mProjectileDamage, mThrower, EPowerColor.NONE));
        }

        SpawnImpact();
    }

    IEnumerator LookForGround()
    {
        // Polls once per frame until the ball reaches height 0 or lower.
        while (transform.position.y > 0)
        {
            yield return null;
        }

        SpawnImpact();
    }

    public override void Bounce(Vector3 aDirection)
    {
        GetComponent<Rigidbody>().velocity = aDirection * 20;
    }

    protected void SpawnImpact()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaEruptImpact, GetComponent<Rigidbody>().position, Vector3.zero, 1f, "CombatSpecific");

        Kill();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void OnEnterPool()
    {
        m_Trail.SetActive(false);

        base.OnEnterPool();
    }

    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(this.gameObject, "CombatSpecific");
        // The coroutine was started by name, so it can be stopped by name here.
        StopCoroutine("LookForGround");
    }
    
}
