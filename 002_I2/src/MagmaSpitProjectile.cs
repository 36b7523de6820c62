/*
 * A pooled magma ball spat from the mouth on a 55 degree ballistic arc. When it hits something or
 * drops to height 0, it damages any HitableObject it touched, spawns a floor trail that slides
 * away from the spit origin, and returns itself to the pool. Init must precede Shoot, and Shoot
 * records the origin that SpawnTrail later uses.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class MagmaSpitProjectile : Projectile
{
    public GameObject m_Trail;

    private MagmaClapperData mData;
    private CharacterController mThrower;

    private int mProjectileDamage;

    private Vector3 mFromSpawnPoint;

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
        // Saved so SpawnTrail can orient the floor trail.
        mFromSpawnPoint = aFrom;
        GetComponent<Rigidbody>().velocity = BallisticVel(aTarget, aFrom);
    }

    //Curvature is based on http://forum.unity3d.com/threads/ballistic-instantiated-prefabs-if-i-shoot-them-at-my-feet-they-land-me.176754/#post-1903624
    Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom)
    {
        // Same range formula as the eruption ball but at 55 degrees: a level 3 unit throw under
        // gravity 9.81 needs about 5.6 units per second, since sin 110° is 0.94.
        Vector3 dir = aTarget - aFrom;
        float h = dir.y;
        dir.y = 0;
        float dist = dir.magnitude;
        //+value makes it go higher in an arc but unwanted in this context
        float a = 55f * Mathf.Deg2Rad;
        dir.y = dist * Mathf.Tan(a);
        dist += h / Mathf.Tan(a);

        //calculate gravity
        Vector3 grav = Physics.gravity;
        FakeGravity fakeGrav = GetComponent<FakeGravity>();
        if (fakeGrav != null)
        {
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

        SpawnTrail();
    }

    IEnumerator LookForGround()
    {
        while (transform.position.y > 0)
        {
            yield return null;
        }

        SpawnTrail();
    }

    public override void Bounce(Vector3 aDirection)
    {
        GetComponent<Rigidbody>().velocity = aDirection * 20;
    }


    public void SpawnTrail()
    {
        // The end point is the impact point plus four times the impact-to-origin offset; with
        // impact (0,0,3) and origin (0,2,0) it is (0,8,-9) before the height is flattened.
        Vector3 lEndPoint = GetComponent<Rigidbody>().position + 4 * (mFromSpawnPoint - GetComponent<Rigidbody>().position);
        Vector3 lStartPoint = GetComponent<Rigidbody>().position;
        // Both points sit 0.3 above the floor, so the trail moves flat.
        lStartPoint.y = lEndPoint.y = 0.3f;
        GameObject lTrail = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_MagmaBallFloor, lStartPoint, lEndPoint, 1f, "CombatSpecific").gameObject;

        MagmaSpitTrailProjectile lLavaTrail = lTrail.GetComponent<MagmaSpitTrailProjectile>();
        //initialize
        lLavaTrail.Init(mThrower, mProjectileDamage);

        //shoot
        lLavaTrail.Shoot(lEndPoint, lStartPoint, 1f);
        Kill();
    }

    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(this.gameObject, "CombatSpecific");
        // Stops the ground check started by name in Init.
        StopCoroutine("LookForGround");
    }

    public override void OnEnterPool()
    {
        m_Trail.SetActive(false);

        base.OnEnterPool();
    }
}
