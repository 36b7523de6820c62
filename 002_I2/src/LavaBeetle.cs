/*
 * Drives a melee enemy that chases its target and claws it once within 3 units. After the claw it
 * backs away from the target while the insect-sense animation plays, then chases again. States are
 * registered in InitStateMachine, and SetupEnemy stores mData for the attack and KO handlers.
 * OnLavaBeetleAttackEnd, OnInsectSenseEnd and OnHurtEnd are not called in this class, yet they are
 * what move ATTACK, INSECT_SENSES and hurt back into the loop. On KO the death FX is kept; after 4
 * seconds its LavaTrail is initialised and its collider enabled, and then the beetle returns to
 * the pool.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;


public class LavaBeetle : EnemyController
{
	public enum LAVA_BEETLE_STATE
	{		
		/// <summary>
		/// ATTACK is 9 and the following members count up from it (INSECT_SENSES 10, POOL 11, MOVE
		/// 12); the state machine keys on these values.
		/// </summary>
		ATTACK = 9,
		INSECT_SENSES,
		POOL,
		MOVE,
	}
	
	/// <summary>
	/// Set in SetupEnemy by casting GetEnemyData(); it stays null when that data is not a
	/// LavaBeetleData.
	/// </summary>
	LavaBeetleData 			mData;
	/// <summary>
	/// Target position sampled on entering MOVE and refreshed each fixed update while the beetle is
	/// still out of range.
	/// </summary>
	Vector3 				mMovePosition;	
	bool					mIsAttacking;
	
	/// <summary>
	/// Death FX object created on KO; WaitForDeath re-enables its collider and reads its LavaTrail
	/// from it.
	/// </summary>
	GameObject				mDeathFXGO;

	LavaTrail				mLavaTrail;
	
	/// <summary>
	/// Each state gets an enter handler plus one per-frame handler: fixed update for MOVE and
	/// INSECT_SENSES, and regular Update for ATTACK.
	/// </summary>
	protected override void InitStateMachine ()
	{
        mStateMachine.AddState(LAVA_BEETLE_STATE.MOVE, StateMachineGame.TypeActionState.OnEnter, this.OnEnterMove);
        mStateMachine.AddState(LAVA_BEETLE_STATE.MOVE, StateMachineGame.TypeActionState.FixedUpdate, this.OnUpdateMove);
		
        mStateMachine.AddState(LAVA_BEETLE_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, this.OnEnterAttack);
		mStateMachine.AddState(LAVA_BEETLE_STATE.ATTACK, StateMachineGame.TypeActionState.Update, this.OnUpdateAttack);

        mStateMachine.AddState(LAVA_BEETLE_STATE.INSECT_SENSES, StateMachineGame.TypeActionState.OnEnter, this.OnEnterInsectSense);
        mStateMachine.AddState(LAVA_BEETLE_STATE.INSECT_SENSES, StateMachineGame.TypeActionState.FixedUpdate, this.OnUpdateInsectSense);

		base.InitStateMachine ();
    }


    protected override void OnEnterMoving()
    {
    }

    protected override void OnExitMoving()
    {
    }
	
	public override void SetupEnemy (EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy (aEnemyToSpawn, aVortexSpawning);
		mData = GetEnemyData() as LavaBeetleData;
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		// Idle waits while there is no target and switches to MOVE on the first tick that has one.
		if(mTarget == null)
		{
			return;
		}

		ChangeState(LAVA_BEETLE_STATE.MOVE);
	}
	
	public override void OnEnterPool ()
	{
		base.OnEnterPool ();
	}

	protected override void OnEnterHurt()
	{
	    // Clears the run flag set by OnEnterMove; OnHurtEnd later returns to MOVE, which sets it
	    // again.
	    mAnimator.SetBool("IsRunning", false);
		base.OnEnterHurt();
	}

    #region MOVE
    protected void OnEnterMove()
    {
        mMovePosition = mTarget.transform.position;
        mAnimator.SetBool("IsRunning", true);
    }

    protected void OnUpdateMove()
    {
        // The distance is measured against the position sampled on the previous tick. For example,
        // at 2.9 units the beetle stops running and attacks, and at 3.0 it keeps chasing.
        if (Vector3.Distance(transform.position, mMovePosition) < 3.0f)
        {
            mAnimator.SetBool("IsRunning", false);
			ChangeState(LAVA_BEETLE_STATE.ATTACK);
        }
		else
		{
			mMovePosition = mTarget.transform.position;
			MoveTowards(mMovePosition, true, true);
		}
    }
    #endregion

	#region Attack
	protected void OnEnterAttack()
	{
		mAnimator.SetTrigger("Attack");
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaBeetle_Attack_SFX", transform, 1.0f, 0, 0);
	}
	
	protected void OnUpdateAttack()
	{
		LookAtTarget ();
	}

	/// <summary>
	/// Resolves the claw swing in this order: impact FX at the claw, a hit sound only if the claw
	/// sampler touches the target, damage through MeleeHit, then INSECT_SENSES.
	/// </summary>
	void OnLavaBeetleAttackEnd()
	{
		MonoSingleton<FXManager>.Instance.PlayFX (mData.m_AttackImpact, (VisualReference as LavaBeetleVisualReference).ClawImpact.position, mTarget.transform.forward, 1.0f, "CombatSpecific");

		CollisionSampler rightClawCollisionSampler = (VisualReference as LavaBeetleVisualReference).ClawCollisionSampler;

        if (rightClawCollisionSampler.IsCollidingWith(mTarget.gameObject))
        {
            MonoSingleton<AudioManager>.Instance.PlaySound("LavaBeetle_Attack_Hit", transform.position);
        }

		MeleeHit (rightClawCollisionSampler, Damage);

		ChangeState (LAVA_BEETLE_STATE.INSECT_SENSES);
	}
	#endregion

	#region InsectSenses
	protected void OnEnterInsectSense ()
	{
		mAnimator.SetTrigger ("InsectSense");
	}
	
	/// <summary>
	/// Retreats along the line from the target through the beetle. For example, with the beetle at
	/// (0,0,0) and the target at (2,0,0), the direction is (-2,0,0) and the goal is (-4,0,0). That
	/// goal is then pulled back inside the arena.
	/// </summary>
	protected void OnUpdateInsectSense ()
	{
		LookAtTarget ();

		Vector3 direction = transform.position - mTarget.transform.position;
		
		Vector3 uShpereCenter = transform.position + direction.normalized * 4.0f;

		uShpereCenter = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), uShpereCenter, 0);

        MoveTowards(uShpereCenter, false, false);
	}

    public override void GoKO()
    {
        base.GoKO();
    }
	
	protected void OnInsectSenseEnd ()
	{
		ChangeState (LAVA_BEETLE_STATE.MOVE);
	}

    void OnHurtEnd()
    {
        ChangeState(LAVA_BEETLE_STATE.MOVE);
    }

	#endregion

    protected override void OnEnterKO()
    {
		// The death FX faces the target, and its collider stays disabled until WaitForDeath has
		// initialised the lava trail.
		mDeathFXGO = MonoSingleton<FXManager>.Instance.PlayFX (mData.m_Death, transform.position, mTarget.transform.position, 8.0f, "CombatSpecific").gameObject;

		mDeathFXGO.GetComponent<Collider> ().enabled = false;

		mLavaTrail = mDeathFXGO.GetComponent<LavaTrail> (); 

        mAnimator.SetTrigger("KO");

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform, 1.0f, 0, 0);

		StartCoroutine (WaitForDeath ());

        base.OnEnterKO();
    }
	

	/// <summary>
	/// After 4 seconds the trail gets the beetle's data and damage, and only then becomes
	/// collidable. Status effects end before the beetle returns to the pool.
	/// </summary>
	protected IEnumerator WaitForDeath()
	{
		yield return new WaitForSeconds(4.0f);

		mLavaTrail.Init (mData, Damage, "CombatSpecific");

		mDeathFXGO.GetComponent<Collider> ().enabled = true;

		EndAllStatusEffect ();
		
		ReturnToPool (true);
	}

	public override void CancelAllAtacks ()
	{

	}
}
