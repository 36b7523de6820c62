/*
 * A thrown explosive with two modes chosen in Shoot. A contact dynamite explodes on its first hit.
 * A fuse dynamite explodes when its countdown runs out, blinking faster as zero nears, and moves
 * to the loot layer once it lands. In both modes a five-second failsafe forces an explosion.
 * Explode damages each hitable knight-layer object in the radius, pools the dynamite and can
 * scatter contact sub-dynamites.
 */
using System.Collections;
using UnityEngine;

public class Dynamite : Projectile
{
	public float m_ExplosionDelay = 4.0f;

	public bool m_IsSplittingInSubDynamites = false;
	public int m_SubDynamiteCount;
	public int m_SubDynamiteDamage;
	public float m_ExplostionRadius = 3.0f;

	public GameObject sphere = null;
    private Color mInitialColor;
	private float mExplosionTimeLeft = 1;
	private bool mIsRed;
	private bool mExplodeOnCollision;
	private float mNextBlink;
	private int mDamage;
    private CharacterController mThrower;

	public void Shoot (Vector3 aTarget, int aDamage, bool aExplodeOnCollision, CharacterController aThrower)
	{
		GetComponent<TrajectoryPrediction>().enabled = aExplodeOnCollision;
        mThrower = aThrower;
		mDamage = aDamage;
		mExplodeOnCollision = aExplodeOnCollision;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().velocity = GetComponent<TrajectoryPrediction>().BallisticVel(aTarget, transform.position, 
                                                            aExplodeOnCollision ? 8.0f : 2.0f);
        mExplosionTimeLeft = m_ExplosionDelay;

        GetComponent<Rigidbody>().AddTorque(new Vector3(Random.Range(0.0f, 100.0f), Random.Range(0.0f, 100.0f), Random.Range(0.0f, 100.0f)));

        // The layer is reset on each throw, undoing the LOOT layer a landed fuse dynamite may have
        // kept from its previous use.
        gameObject.layer = LayerConstants.PROJECTILE;


	    // The collider stays off for 0.15 s so the dynamite does not collide at the point where it
	    // was spawned.
	    StartCoroutine(WaitAndActivateCollider());

		if(!mExplodeOnCollision)
		    StartCoroutine(WaitAndExplode());

		StartCoroutine(FailSafeKill());
	}

	IEnumerator WaitAndActivateCollider ()
	{
		yield return new WaitForSeconds(0.15f);
		GetComponent<Collider>().enabled = true;
	}

	IEnumerator FailSafeKill()
	{
		yield return new WaitForSeconds(5.0f);

		Explode();
	}

	IEnumerator WaitAndExplode()
	{

		while(mExplosionTimeLeft > 0.0f)
		{
			mExplosionTimeLeft -= Time.deltaTime;

			// Blinking starts once less than 45% of the delay remains; with the default 4 s, that
			// is 1.8 s left. Each interval is 10% of the remaining time (0.18 s at 1.8 s left), so
			// the flashes speed up toward the explosion.
			if(mExplosionTimeLeft < m_ExplosionDelay * 0.45f)
			{
				mNextBlink -=Time.deltaTime;
				
				if(mNextBlink <= 0.0f)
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
        mInitialColor = GetComponent<Renderer>().material.color;
    }
	
	void Explode()
	{
		StopCoroutine(FailSafeKill ());
		GameAudioManager.Instance.Play3DSound("DynamiteScurrier_Dynamite_Explosion_SFX", transform.position);
		
		Collider[] hitColliders = Physics.OverlapSphere(transform.position,m_ExplostionRadius, (int)LayerMaskConstants.KNIGHT);
		
      
        // One shared hit, marked STRONG and credited to the thrower, goes to every hitable object
        // in range.
        HitData lHitData = new HitData(mDamage, mThrower, EPowerColor.NONE);
        lHitData.HitStrength = EHitStrength.STRONG;

		for (int i = 0 ; i < hitColliders.Length ; ++i)
		{
			HitableObject lHit = hitColliders[i].GetComponent<HitableObject>();
			if (lHit != null)
            {
				lHit.ReceiveHit(lHitData);
            }
		}

		FXManager.Instance.PlayFX(EFX.DYNAMITE_EXPLOSION, transform.position, Vector3.zero, 3.0f, "CombatSpecific");
		FXManager.Instance.AddToPool(this.gameObject, "CombatSpecific");

		if(m_IsSplittingInSubDynamites)
		{
			for(int i = 0 ; i< m_SubDynamiteCount ; ++i)
			{
                GameObject objDynamite = FXManager.Instance.PlayFX(EFX.DYNAMITE, transform.position, Vector3.zero, 0.0f, "CombatSpecific").gameObject; 
				// A random point at most 5 units from the explosion on the horizontal plane.
				Vector2 tInsideCircle = Random.insideUnitCircle * Random.Range(1.0f, 5.0f);


				// Turned off so sub-dynamites never split again.
				objDynamite.GetComponent<Dynamite>().m_IsSplittingInSubDynamites = false;

                // Sub-dynamites are contact dynamites and use the sub damage, not the parent's
                // damage.
                objDynamite.GetComponent<Dynamite>().Shoot(transform.position + new Vector3(tInsideCircle.x, 0.0f, tInsideCircle.y), m_SubDynamiteDamage, true, mThrower);
			}
		}
	}

	private void ToggleColor()
	{
		if(mIsRed)
			GetComponent<Renderer>().material.color = mInitialColor;
		else
		{
            Color tBlinkColor = mInitialColor;
            // Channel values far above 1 give an over-bright flash, while alpha stays as it was in
            // the initial colour.
            tBlinkColor.r = 5.0f;
            tBlinkColor.g = 5.0f;
            tBlinkColor.b = 5.0f;
            GetComponent<Renderer>().material.color = tBlinkColor;
		}

		mIsRed = !mIsRed;
	}

    public override void OnEnterPool()
    {
        mIsRed = false;
        GetComponent<Collider>().enabled = false;
        GetComponent<Renderer>().material.color = mInitialColor;
        base.OnEnterPool();
    }

    public override void OnExitPool()
    {
        base.OnExitPool();
    }

	public override void Kill ()
	{
		// Returns the dynamite to the pool without exploding or damaging anything.
		FXManager.Instance.AddToPool(this.gameObject, "CombatSpecific");
		StopCoroutine(WaitAndExplode());
	}

	public override void Bounce(Vector3 aDirection)
	{
		GetComponent<Rigidbody>().velocity = aDirection * 20.0f;
        GetComponent<TrajectoryPrediction>().enabled = false;
		// A fuse dynamite's countdown already runs since Shoot; only a contact one starts it here.
		if(mExplodeOnCollision)
			StartCoroutine(WaitAndExplode());
		// After a bounce it behaves as a fuse dynamite, so later hits no longer detonate it.
		mExplodeOnCollision = false;
	}

	protected override void OnHit(Collider aOther)
	{
		if(mExplodeOnCollision)
		{
			Explode ();
		}
        else if(aOther.gameObject.layer == LayerConstants.GROUND)
        {
            // A landed fuse dynamite stays on the loot layer until its next Shoot.
            gameObject.layer = LayerConstants.LOOT;
        }
	}

}
