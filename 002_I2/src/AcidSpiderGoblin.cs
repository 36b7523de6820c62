/*
 * Drives a ranged enemy that keeps its distance from its target, backs off, advances, spits acid
 * projectiles and flees when the target is too close. InitStateMachine adds its four states to the
 * inherited state machine, and each state's update reads the shared mAttackCountDown. The
 * RunAttackCooldown coroutine lowers that countdown every frame and draws a new one when it
 * reaches zero. A state may attack only while the countdown is at or below
 * CAN_ATTACK_MIN_COUNTDOWN. SelectState tosses a coin between backing away and advancing at combat
 * start, after a hurt reaction and after a spit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class AcidSpiderGoblin : EnemyController
{
	/// <summary>
	/// Values run from 9 upward: SPIT_ACID 9, MOVE_DEFENSIVE 10, MOVE_OFFENSIVE 11, FLEE 12 and
	/// ACID_SPIDER_COUNT 13.
	/// </summary>
	public enum ACID_SPIDER_GLOBLIN_STATE
	{
		SPIT_ACID = 9,
		MOVE_DEFENSIVE,
		MOVE_OFFENSIVE,
		FLEE,
		ACID_SPIDER_COUNT
	}

	/// <summary>
	/// The attack window: states attack once mAttackCountDown is at or below this. For example, a
	/// countdown of 3.0 opens the window after 1.5 seconds.
	/// </summary>
	protected const float CAN_ATTACK_MIN_COUNTDOWN = 1.5f;
	protected bool m_CanSpitAcid = false;
	
	/// <summary>
	/// Range that RandomizeAttackCountDown draws from. Both bounds start at 0, and at 0 the
	/// countdown is always inside the attack window.
	/// </summary>
	protected float m_MinAttackCooldown = 0;
	protected float m_MaxAttackCooldown = 0;
    /// <summary>
    /// Spitting is refused at or inside this distance; the spider flees instead.
    /// </summary>
    protected float MIN_SPIT_DISTANCE = 5.0f;

	protected Transform m_Mouth;

	/// <summary>
	/// The resistance restored after the temporary STRONG resistance set while spitting.
	/// </summary>
	protected EHitStrength mInitialHitResistance;
	protected int mPoolDamage;
	/// <summary>
	/// The target position captured when a spit starts; OnSpit aims the projectile here.
	/// </summary>
	protected Vector3 mShootPosition;
	/// <summary>
	/// Seconds left in the attack cycle, lowered by RunAttackCooldown and redrawn by
	/// RandomizeAttackCountDown.
	/// </summary>
	protected float mAttackCountDown = 0;

    private Vector3 mFleePosition;

    //-----------------------------------
    // Init
    //-----------------------------------
    protected override void InitStateMachine()
	{
		// Only FLEE and the two move states get update and exit handlers; SPIT_ACID has only an
		// enter handler and leaves through OnSpitAcidDone or the flee branch.
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID,			StateMachineGame.TypeActionState.OnEnter,			OnEnterSpitAcid);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.FLEE,					StateMachineGame.TypeActionState.OnEnter, 			OnEnterFlee);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.FLEE,					StateMachineGame.TypeActionState.FixedUpdate, 		OnUpdateFlee);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.FLEE,					StateMachineGame.TypeActionState.OnExit, 			OnExitFlee);

		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveDefensive);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveDefensive);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE, StateMachineGame.TypeActionState.OnExit, OnExitMoveDefensive);

		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_OFFENSIVE, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveOffensive);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_OFFENSIVE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveOffensive);
		mStateMachine.AddState(ACID_SPIDER_GLOBLIN_STATE.MOVE_OFFENSIVE, StateMachineGame.TypeActionState.OnExit, OnExitMoveOffensive);

		// The spider states are added before the base states are set up.
		base.InitStateMachine();
	}

    //-----------------------------------
    // Flee
    //-----------------------------------
    protected override void OnEnterFlee()
    {
        mAnimator.SetBool("IsRunning", true);

        // The flee point starts from the direction to the target, turned by a random yaw of 60 to
        // 300 degrees. That keeps it at least 60 degrees away from heading toward the target; 180
        // degrees points straight away.
        Vector3 tDirection = mTarget.transform.position - transform.position;
        tDirection = Quaternion.Euler(0, UnityEngine.Random.Range(60.0f, 300.0f), 0) * tDirection;
        tDirection.Normalize();

        // A yaw of 180 and a length of 20 put the point 20 units directly behind the spider. The
        // arena clamp that follows can pull it closer.
        tDirection *= UnityEngine.Random.Range(15.0f, 25.0f);
        mFleePosition = transform.position + tDirection;
        mFleePosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), mFleePosition);
    }
    
    protected override void OnUpdateFlee()
    {
        // When the attack window opens mid-flee, the countdown is redrawn and the spider spits. A
        // redrawn countdown above 1.5 keeps the spit state from reopening at once.
        if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
        {
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
        }
        else
        {
            MoveTowards(mFleePosition);

            // Arriving within 1 unit of the flee point ends the flight in the backing-away state.
            if(Vector3.Distance(transform.position, mFleePosition) < 1.0f)
            {
                ChangeState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE);
            }
        }
    }

    public override void StartCombat()
    {
        base.StartCombat();
        SelectState();
    }

    protected override void OnExitFlee()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    //-----------------------------------
    // Move Defensive
    //-----------------------------------
    private void OnEnterMoveDefensive()
    {
        // Slows movement by 0.5 for backing off; OnExitMoveDefensive adds the 0.5 back, so the two
        // must stay paired.
        ChangeMoveSpeed(-0.5f);
        mAnimator.SetBool("IsMovingBack", true);
    }

    private void OnUpdateMoveDefensive()
    {
        LookAtTarget();

        // Backing away never attacks directly. It hands over to advancing, which spits once in
        // range.
        if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
        {
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.MOVE_OFFENSIVE);
            return;
        }

        float tDistance = Vector3.Distance(transform.position, mTarget.transform.position);

        // At 7.5 units or more the spider holds its ground. Closer in, it aims for a point 4 units
        // further from the target, clamped into the arena, and recomputes that point every fixed
        // update.
        if (tDistance >= 7.5f)
        {
            mAnimator.SetBool("IsMovingBack", false);
        }
        else
        {
            mAnimator.SetBool("IsMovingBack", true);

            Vector3 tPushBack = transform.position - mTarget.transform.position;
            Vector3 tDestination = transform.position + tPushBack.normalized * 4.0f;

            tDestination = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), tDestination);

            MoveTowards(tDestination, false);
        }
    }

    protected override void HurtDone()
    {
        SelectState();
    }
        
    private void SelectState()
    {
        // Random.value lies in [0, 1], so each branch is picked about half the time.
        if(UnityEngine.Random.value > 0.5f)
        {
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.MOVE_DEFENSIVE);
        }
        else
        {
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.MOVE_OFFENSIVE);
        }
    }

    private void OnExitMoveDefensive()
    {
        ChangeMoveSpeed(0.5f);
        mAnimator.SetBool("IsMovingBack", false);
    }

    //-----------------------------------
    // Move Offensive
    //-----------------------------------
    private void OnEnterMoveOffensive()
    {
        mAnimator.SetBool("IsRunning", true);
    }

    private void OnSpiderFootStep()
    {
    }

    private void OnUpdateMoveOffensive()
    {
        float tDistance = Vector3.Distance(transform.position, mTarget.transform.position);

        // Within 8 units the spider stops and faces the target until the attack window opens.
        // Farther out it runs straight at the target.
        if (tDistance < 8.0f)
        {
            if (mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
            {
                RandomizeAttackCountDown();
                ChangeState(ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
            }
            else
            {
                LookAtTarget();
                mAnimator.SetBool("IsRunning", false);
            }
        }
        else
        {
            mAnimator.SetBool("IsRunning", true);
            MoveTowards(mTarget.transform.position);
        }
    }

    private void OnExitMoveOffensive()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    /// <summary>
    /// Loops by restarting itself: RandomizeAttackCountDown stops this coroutine by name, draws a
    /// new countdown and starts it again, so the countdown never stays at zero.
    /// </summary>
    private IEnumerator RunAttackCooldown()
    {
        while(mAttackCountDown > 0)
        {
            mAttackCountDown -= Time.deltaTime;
            yield return null;
        }

        RandomizeAttackCountDown();
    }

    //-----------------------------------
    // Spit Acid
    //-----------------------------------
    protected virtual void OnEnterSpitAcid()
    {
        // Resistance is raised to STRONG for the spit. It is restored at once on the flee branch,
        // or by InvincibilityDelay one second after OnSpitAcidDone.
        mHitStrenghtResistance =  EHitStrength.STRONG;

        // With the default 5, a target 4 units away causes a flee instead of a spit.
        if(Vector3.Distance(transform.position, mTarget.transform.position) <= MIN_SPIT_DISTANCE)
        {
            mHitStrenghtResistance = mInitialHitResistance;
            RandomizeAttackCountDown();
            ChangeState(ACID_SPIDER_GLOBLIN_STATE.FLEE);
            return;
        }

        LookAtTarget();
        // The aim point is fixed when the spit starts, so later target movement does not redirect
        // this shot.
        mShootPosition = mTarget.transform.position;
        mAnimator.SetTrigger("SpitAcid");
    }

    private IEnumerator InvincibilityDelay()
    {
        yield return new WaitForSeconds(1.0f);
        mHitStrenghtResistance = mInitialHitResistance;   
    }

    protected virtual void OnSpit()
    {
        // Plays a 1.5-second muzzle effect. The acid ball is spawned from the same FX pool and set
        // up with this spider's Damage and mPoolDamage before it is launched at mShootPosition.
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_SHOOT, m_Mouth.position, transform.forward, 1.5f, "CombatSpecific");
        GameObject tAcidObject = MonoSingleton<FXManager>.Instance.PlayFX(EFX.ACID_BALL, m_Mouth.position, transform.forward, 0.0f, "CombatSpecific").gameObject;
        AcidProjectile tAcid = tAcidObject.GetComponent<AcidProjectile>();
        tAcid.Init( this, Damage, mPoolDamage, true );
        tAcid.Shoot(mShootPosition, m_Mouth.position, 2);

        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("Spider Goblin_Attack_SFX", transform, 1.0f, 0.0f, 0.0f);
    }

    private void OnSpitAcidDone()
    {
        mShootPosition = mTarget.transform.position;

        // Started by name with the rest of the coroutine calls; it restores mInitialHitResistance
        // after one second.
        StartCoroutine("InvincibilityDelay");
        SelectState();
    }

    //-----------------------------------
    // Utility
    //-----------------------------------
    protected void RandomizeAttackCountDown()
    {
        // The stop and start use the string form of the coroutine calls, so they act on the same
        // named coroutine, and only one countdown loop runs at a time.
        StopCoroutine("RunAttackCooldown");
        mAttackCountDown = UnityEngine.Random.Range(m_MinAttackCooldown, m_MaxAttackCooldown);
        StartCoroutine("RunAttackCooldown");
    }

	public override void CancelAllAtacks()
	{ }
}
