/*
 * Drives a pounding enemy that rolls toward its target, stops once inside pound range and pounds
 * when a random countdown runs out. SetupEnemy loads the data, starts the delayed fire trail,
 * rolls the first countdown and sets up the pound. Leaving the spawn state attaches a flame FX to
 * the body. InitStateMachine starts the enemy in MOVING. Idle and moving both tick the countdown
 * and hand over to each other across m_PoundAttackRange. On KO both FX objects are detached and
 * pooled.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class LavaBloblin : PoundingBloblin
{	
	public enum LAVA_BLOBLIN_STATE
	{
		/// <summary>
		/// Numbered 9, like the custom states of the other lava enemies.
		/// </summary>
		POUND_ATTACK = 9
    }

	LavaBloblinVisualReference		mVisualReference;
	LavaBloblinData					mData;
	
	GameObject 						m_FireTrail;
    GameObject                      m_SelfFire;

    /// <summary>
    /// Seconds until the next pound. It is ticked down only in MOVING and IDLE, and re-rolled on
    /// entering POUND_ATTACK.
    /// </summary>
    float                           mAttackCountDown;
	/// <summary>
	/// Read from the progression table's "Fire_Trail" column for this enemy's level and handed to
	/// the DamageTrail.
	/// </summary>
	int								mFireTrailDamage;

    AudioObject mRollingSFX;


	public override void SetupEnemy (EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy (aEnemyToSpawn, aVortexSpawning);

        mVisualReference = GetComponent<LavaBloblinVisualReference>();

        mData = GetEnemyData() as LavaBloblinData;

		// mData must be set first, because the coroutine reads FireTrailStartDelay before its
		// first yield.
		StartCoroutine(CreateFireTrail());

		RandomizeAttackCountDown();

		InitPoundingGoblin(mData.PoundDuration, Damage);
	}


    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();

        // The flame is parented to m_SelfFlameTransform and zeroed locally, so it sits exactly on
        // that point and follows it.
        m_SelfFire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_BLOBLIN_FIRE_LARGE, transform.position, Vector3.zero, 0.0f, "CombatSpecific").gameObject;

        m_SelfFire.transform.parent = mVisualReference.m_SelfFlameTransform;

        m_SelfFire.transform.localPosition = Vector3.zero;
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable lTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression level = lTable[this.Level];
        mFireTrailDamage = level["Fire_Trail"];
    }

    protected override void InitStateMachine()
	{
	     mStateMachine.AddState(LAVA_BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnEnter, this.OnEnterPoundAttack);
		mStateMachine.AddState(LAVA_BLOBLIN_STATE.POUND_ATTACK, StateMachineGame.TypeActionState.OnExit, this.OnExitPoundAttack);

		base.InitStateMachine ();

		// Switches straight to MOVING once the states exist, so the bloblin begins rolling at
		// once.
		ChangeState (ENEMY_STATE.MOVING);
	}

	#region Moving
	protected override void OnEnterMoving ()
	{
		base.OnEnterMoving ();
        // The handle is kept so OnExitMoving can stop the rolling loop.
        mRollingSFX = MonoSingleton<AudioManager>.Instance.PlaySound("Bloblin_Rolling_SFX", transform, 1.0f, 0, 0) as AudioObject;
    }

	protected override void OnUpdateMoving ()
	{
        base.OnUpdateMoving();

		DecreaseCooldowns();

		LookAtTarget ();

		float lDistance = Vector3.Distance (transform.position, mTarget.transform.position);

		// With the default range of 5, a distance of 4.9 stops the roll and 5.0 keeps rolling.
		// Idle only resumes moving above 5.
		if(lDistance < mData.m_PoundAttackRange)
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards (mTarget.transform.position, true, true);
		}
	}

	protected override void OnExitMoving ()
    {
        base.OnExitMoving();

        if (mRollingSFX != null)
        {
            mRollingSFX.Stop();
        }
    }
	#endregion

	#region Idle
	protected override void OnUpdateIdle ()
    {
        base.OnUpdateIdle();

        DecreaseCooldowns();

        LookAtTarget();
	
	    float lDistance = Vector3.Distance(transform.position, mTarget.transform.position);

        if (lDistance > mData.m_PoundAttackRange)
        {
            ChangeState(ENEMY_STATE.MOVING);
        }
        else if (mAttackCountDown < 0)
        {
            ChangeState(LAVA_BLOBLIN_STATE.POUND_ATTACK);
        }
	}
	#endregion
	
	#region LavaBloblinPoundAttack
	void OnEnterPoundAttack ()
	{
		// The countdown is re-rolled as the pound starts, so the wait for the next pound begins
		// immediately.
		RandomizeAttackCountDown();

        PoundAttack();
	}
	
	void OnExitPoundAttack ()
	{
		ReturnTargetFXToPool();
	}
	#endregion

    protected override void OnEnterKO()
    {
        // The trail exists only after FireTrailStartDelay, so an early KO finds nothing to pool.
        if (m_FireTrail)
        {
            m_FireTrail.transform.parent = null;

            MonoSingleton<FXManager>.Instance.AddToPool(m_FireTrail, "CombatSpecific");

            m_FireTrail = null;
        }

        m_SelfFire.transform.parent = null;
        MonoSingleton<FXManager>.Instance.AddToPool(m_SelfFire, "CombatSpecific");

        base.OnEnterKO();
    }
	
	void RandomizeAttackCountDown ()
	{
		// Picks a float between the data's min and max cooldowns, 0.5 to 1.0 seconds by default.
		mAttackCountDown = Random.Range (mData.mMinAttackCooldown, mData.mMaxAttackCooldown);
	}
	
	void DecreaseCooldowns ()
	{
		mAttackCountDown -= Time.deltaTime;
	}
	
	/// <summary>
	/// After the start delay, spawns the trail FX at the bloblin and parents it so it follows. It
	/// sets up damage ticks with the data's hit interval and duration, the level-based damage, a
	/// hit sound and this object as owner.
	/// </summary>
	IEnumerator CreateFireTrail()
	{
		yield return new WaitForSeconds(mData.FireTrailStartDelay);
			
		m_FireTrail = MonoSingleton<FXManager>.Instance.PlayFX(mData.FireTrail, transform.position,
			Quaternion.identity.eulerAngles, 0, "CombatSpecific").gameObject;	
		m_FireTrail.transform.SetParent(transform);
	    m_FireTrail.GetComponent<DamageTrail>().init(mData.FireTrailHitFrequency, mData.FireTrailDuration, mFireTrailDamage, "LavaBloblin_Fire_Trail_Hit_SFX",
	        gameObject);
    }
}
