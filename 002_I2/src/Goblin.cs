/*
 * Goblin enemy that chases its target and swings a melee attack once its collision sampler touches
 * the target. Idle and moving updates both count the attack cooldown down and switch to
 * MELEE_ATTACK on contact. Animation callbacks then deal the hit (OnMeleeHit) and return to idle
 * (MeleeAttackDone). The cooldown is rerolled after each swing and whenever the goblin leaves the
 * pool.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class Goblin : EnemyController
{
	public enum GOBLIN_STATE
	{
		MELEE_ATTACK = 10,
	}
	
	private float mAttackCD;
	
	private bool mAttackTriggered;	

	protected override  void InitStateMachine()
	{
		mStateMachine.AddState(GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);
		mStateMachine.AddState(GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateMeleeAttack);
		
		base.InitStateMachine();
	}
	
	void OnEnterMeleeAttack()
	{
		mAttackTriggered = false;
	}
	
	public void SpawnDust()
	{
		FXManager.Instance.PlayFX(EFX.GOBLIN_DUST, transform.position, Vector3.forward, 1, "CombatSpecific");
	}
	
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		
		mAttackCD -= Time.deltaTime;
		
		if (mTarget != null)
		{
			// Contact with the sampler, not distance, decides between attacking and chasing.
			if ((VisualReference as GoblinVisualReference).CollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
				ChangeState(GOBLIN_STATE.MELEE_ATTACK);
			}
			else
			{
				ChangeState(ENEMY_STATE.MOVING);
			}
		}
	}
	
	protected override void OnEnterMoving()
	{
		base.OnEnterMoving();
	}
	
	protected override void OnExitMoving()
	{
		base.OnExitMoving();
	}
	
	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		
		LookAtTarget();
		
		mAttackCD -= Time.deltaTime;
		
		if (mTarget != null)
		{
			if ((VisualReference as GoblinVisualReference).CollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
				ChangeState(GOBLIN_STATE.MELEE_ATTACK);
			}
			else
			{
				MoveTowards(mTarget.transform.position, false);
			}
		}
	}
	
	protected void OnUpdateMeleeAttack()
	{
		// Only one swing per entry: once triggered, the rerolled cooldown stops ticking here until
		// OnEnterMeleeAttack clears the flag.
		if (mAttackCD <= 0)
		{
			mAttackTriggered = true;
			
			LookAtTarget();
			mAnimator.SetTrigger("MeleeAttack");
			RandomizeAttackCD();
		}
		else if (mAttackTriggered == false)
		{
			mAttackCD -= Time.deltaTime;
		}
	}
	
	void MeleeAttackDone()
	{
		// These states must not be overwritten by idle when the attack animation ends.
		if ((mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) == true) ||
			(mStateMachine.CompareState(ENEMY_STATE.KO) == true))
			return;
		
		
		ChangeState(ENEMY_STATE.IDLE);
	}
	
	private void RandomizeAttackCD()
	{
		// Cooldown lands between 0.5 and 2.5 seconds.
		mAttackCD = UnityEngine.Random.Range(0.5f, 2.5f);
	}
	
	void OnMeleeHit()
	{
		AudioManager.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1, 0, 0);
		
		
		CollisionSampler hitZone = (VisualReference as GoblinVisualReference).CollisionSampler;
		MeleeHit(hitZone, Damage, m_isCreatedByPower);
	}

	public override void OnExitPool ()
	{
		RandomizeAttackCD();
		
		base.OnExitPool ();
	}

	public override void CancelAllAtacks ()
	{
		
	}
}
