/*
 * Lobs a pooled bomb in an arc toward a point and lets it bounce once off the ground. When it
 * blows up, it damages everything on layer 15 within a radius. Shoot sets the launch velocity and
 * starts two coroutines by name: one re-enables the collider, the other counts down the fuse and
 * blinks faster near the end. A fuse running out, a second ground contact or any other contact
 * calls Explode, which deals damage and returns the object to the FX pool. Kill pools it without
 * damage.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class TailBomb : Projectile
{
	const float BALISTIC_HEIGHT = 5.0f;
	public GameObject sphere;

    public float m_ExplosionDelay = 4;
    public float m_ExplostionRadius = 3;
	float mExplosionTimeLeft = 1;

    Color mInitialColor;
    bool mIsRed;
    float mNextBlink;
    int mDamage;

    CharacterController mThrower;

    bool mHasBounced;
    Vector3 mInitialBallistic;

    FireScorpionData m_Data;

    public void Shoot(Vector3 aTarget, int aDamage, CharacterController aThrower, FireScorpionData aData)
    {
        mThrower = aThrower;
        mDamage = aDamage;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        mHasBounced = false;
        m_Data = aData;

        mInitialBallistic = BallisticVelolcity(aTarget, transform.position, BALISTIC_HEIGHT);
        GetComponent<Rigidbody>().velocity = mInitialBallistic;

        mExplosionTimeLeft = m_ExplosionDelay;

        //Add a little random

        GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0.0f, 100.0f), Random.Range(0.0f, 100.0f), Random.Range(0.0f, 100.0f)));

        //Activate collider after a delay to let the bomb some time to fall.
        StartCoroutine("WaitAndActivateCollider");

        //explode after explosionTimer
        StartCoroutine("WaitAndExplode");
    }

    Vector3 BallisticVelolcity(Vector3 aTarget, Vector3 aFrom, float aMaxHeight)
    {
        Vector3 lDirTarget = aTarget - aFrom;
        lDirTarget.y = 0;

        float lSalope = lDirTarget.magnitude;
        Vector3 a = Physics.gravity;

        FakeGravity fake_gravity = GetComponent<FakeGravity>();

        if (fake_gravity != null)
        {
            a.y += fake_gravity.Strength;
        }

        // Vertical speed to peak at aMaxHeight is sqrt(2gh), time back to launch height is 2v/g,
        // and horizontal speed covers the flat distance in that time. Example: g 9.81 and height 5
        // give about 9.9 upward and 2.02 s aloft, so 4.95 across for a 10-unit throw.
        float lVelY = Mathf.Sqrt(2 * a.magnitude * aMaxHeight);
        float lTimeApphexe = 2 * lVelY / a.magnitude;

        float lVelZ                     = lSalope / lTimeApphexe;
        Vector3 lForwardVelocity        = lDirTarget.normalized * lVelZ;
        lForwardVelocity.y              = lVelY;

        return lForwardVelocity;

    }

    IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(0.15f);
        GetComponent<Collider>().enabled = true;
    }

    IEnumerator WaitAndExplode()
    {
        while (mExplosionTimeLeft > 0)
        {
            mExplosionTimeLeft -= Time.deltaTime;


            // Blinking begins below 45% of the fuse, e.g. 1.8 s left of 4. Each wait is 10% of the
            // time left, so 0.18 s at first, shrinking toward zero.
            if (mExplosionTimeLeft < m_ExplosionDelay*0.45f)
            {
                mNextBlink -= Time.deltaTime;

                if (mNextBlink <= 0)
                {
                    ToggleColor();
                    mNextBlink = mExplosionTimeLeft * 0.1f;
                }
            }

            yield return null;
        }

        Explode();
    }

    void Start()
    {
        // Renderer.material gives this renderer its own material instance, so tinting affects only
        // this bomb. The cached color is restored on pooling.
        mInitialColor = GetComponent<Renderer>().material.color;
    }

    void Explode()
    {
        // Only colliders on layer 15 within m_ExplostionRadius are hit, each with one shared
        // STRONG HitData credited to the thrower.
        Collider[] cols = Physics.OverlapSphere(transform.position, m_ExplostionRadius, 1 << 15);
        HitData lData = new HitData(mDamage, mThrower, EPowerColor.NONE);
        lData.HitStrength = EHitStrength.STRONG;
        for (int i = 0; i < cols.Length; i++)
        {

            HitableObject lHitableObject = cols[i].GetComponent<HitableObject>();
            if (lHitableObject != null)
            {
                lHitableObject.ReceiveHit(lData);
            }
        }
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TailBombExplosion, transform.position, Vector3.zero, 3, "CombatSpecific");
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }

    void ToggleColor()
    {
        if (mIsRed)
        {
            GetComponent<Renderer>().material.color = mInitialColor;

        }
        else
        {
            Color lRed = mInitialColor;
            // Each channel is set to 5, above the usual 0–1 range, and alpha is kept. The next
            // toggle restores the cached color.
            lRed.r = 5;
            lRed.g = 5;
            lRed.b = 5;
            GetComponent<Renderer>().material.color = lRed;
        }
        mIsRed = !mIsRed;
    }

    public override void OnEnterPool()
    {  
        mIsRed = false;
        // The collider starts disabled on every reuse, and the tint and blink flag are reset.
        GetComponent<Collider>().enabled        = false;
        GetComponent<Renderer>().material.color = mInitialColor;
	    	
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

    public override void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
        StopCoroutine("WaitAndExplode");
    }

    public override void Bounce(Vector3 aDirection)
    {
        GetComponent<Rigidbody>().velocity = aDirection * 20.0f;
        //Do not rotate anymore
        GetComponent<TrajectoryPrediction>().enabled = false;
        // Restarting the fuse coroutine does not reset mExplosionTimeLeft, so the countdown
        // continues from its current value.
        StopCoroutine("WaitAndExplode");
        StartCoroutine("WaitAndExplode");
    }

    protected override void OnHit(Collider aOther)
    {
        // Only the first ground contact bounces: the collider goes off briefly and velocity
        // becomes the launch velocity divided by 1.6, so 9.9 upward becomes about 6.2. Any other
        // contact explodes.
        if (!mHasBounced && aOther.gameObject.layer == LayerConstants.GROUND)
        {
            mHasBounced = true;
            GetComponent<Collider>().enabled = false;
            StartCoroutine("WaitAndActivateCollider");
            mInitialBallistic /= 1.6f;
            GetComponent<Rigidbody>().velocity = mInitialBallistic;
             //Add a little random
            GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0.0f, 100.0f), Random.Range(0.0f, 100.0f), Random.Range(0.0f, 100.0f)));
            //Do some VFX / SFX
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TailBombSmallImpact, transform.position, Vector3.zero, 3, "CombatSpecific");
        }
        else
        {
            Explode();
        }
    }

}
