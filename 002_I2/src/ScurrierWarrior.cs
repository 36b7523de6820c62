/*
 * Drives a melee enemy that chooses from its idle update between a basic swing and a timed
 * whirlwind. The swing starts once its random cooldown has run out and the target is inside both
 * the melee and distance samplers; OnAttackDone returns to idle. The whirlwind goes from step-in
 * to spinning, then stunned, then idle. While spinning, the enemy chases, is invincible and immune
 * to status effects, and deals damage on a fixed interval. KillWhirlwind undoes the spin's flags,
 * effects and hit-strength override and resets its timers; it runs on leaving the spin and on KO.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;

public class ScurrierWarrior : EnemyController
{
	#region Constants
	const float ANIM_TIMING = 1.2f;
	#endregion

	#region States
	public enum SCURRIER_WARRIOR_STATE
	{
        MELEE_ATTACK = 9,
        WHIRLWIND_STEP_IN,
        WHIRLWIND_UPDATE,
        STUNNED
    }
	#endregion

	#region References
	ScurrierWarriorVisualReference mVisualReference;
	#endregion

	#region Properties
	float mWhirlwindtimer = 0f;
	float mWhirlwindHitTimer = 0f;
	float mWhirlwindCooldown = 0f;
	float mAttackCooldown = 0f;
	int mWhirlwindDamage;
	float mStunTimer;
	ScurrierWarriorData mData;
	GameObject mWhirlwindTrailGO;
	GameObject mWhirlwindSpinGO;
	/// <summary>
	/// Resistance saved before the spin sets the data's value to MAX; written back in
	/// KillWhirlwind.
	/// </summary>
	EHitStrength m_HitStrenght;
	#endregion

	protected override void InitStateMachine() {
        mStateMachine.AddState(SCURRIER_WARRIOR_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
		mStateMachine.AddState(SCURRIER_WARRIOR_STATE.WHIRLWIND_STEP_IN, StateMachineGame.TypeActionState.OnEnter, OnEnterWhirlwindStepIn);
		mStateMachine.AddState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE, StateMachineGame.TypeActionState.FixedUpdate, UpdateWhirlwind);
		mStateMachine.AddState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE, StateMachineGame.TypeActionState.OnExit, ExitWhirlwind);
		mStateMachine.AddState(SCURRIER_WARRIOR_STATE.STUNNED, StateMachineGame.TypeActionState.Update, UpdateStun);

		base.InitStateMachine();

		// Enters idle right after setup unless a crowd-control effect is active.
		if(!IsCrowdControlled())
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		
	}
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

		mVisualReference = GetComponent<ScurrierWarriorVisualReference>();
		mData = GetEnemyData() as ScurrierWarriorData;

		// Loads the three effect resources one after another in a coroutine; setup does not wait
		// for them.
		StartCoroutine(PrepareFX());

		ResetWhirlwindDamageLoop();
		RandomizeAttackCoolDown();
		// Timers start full, so the first whirlwind needs the whole mWhirlwindCoolDown (15 s by
		// default) of idle time.
		ResetWhirlWindCoolDown();
		ResetWhirlwindTimer();
		ResetStunTimer();
	}

	IEnumerator PrepareFX()
	{
		yield return mData.mWhirlwindTrail.Load();
		yield return mData.mWhirlwindSpin.Load();
		yield return mData.mMeleeAttackImpact.Load();
	}

	protected override void InitEnemyStats() {
		base.InitEnemyStats();
		EnemyProgressionTable table = GetEnemyData().ProgressionTable;
		EnemyLevelProgression prog = table[Level];
		
		mWhirlwindDamage = prog["Spinning_Strike"];
	}
	
	#region Basic attacks

	void RandomizeAttackCoolDown()
	{
		// Unity's float Random.Range; between 1 and 3 seconds with the defaults.
		mAttackCooldown = Random.Range(mData.mMinAttackCooldown, mData.mMaxAttackCooldown);
	}
	
	private void AttackCooldown()
	{
		if(mAttackCooldown > 0.0f)
		{
			mAttackCooldown -= Time.deltaTime;
		}
		else
		{
			// The swing needs the target inside both samplers; until then the cooldown stays at or
			// below zero and the check repeats each idle frame.
			if (mVisualReference.mMeleeAttackCollisionSampler.IsCollidingWith(mTarget.gameObject) && 
				mVisualReference.mDistanceCollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
				ChangeState(SCURRIER_WARRIOR_STATE.MELEE_ATTACK);	
			}
		}
	}
	
	void OnEnterAttack()
	{
		mAnimator.SetTrigger("MeleeAttack");
		mVisualReference.m_AttackTrail.SetActive(true);
		mVisualReference.m_AttackGlow.SetActive(true);
	}
	
	protected virtual void OnAttackDone()
	{
		mVisualReference.m_AttackTrail.SetActive(false);
		mVisualReference.m_AttackGlow.SetActive(false);
		RandomizeAttackCoolDown();
		ChangeState(ENEMY_STATE.IDLE);
	}
	
	protected virtual void DealDamage()
	{
		if(mVisualReference.mMeleeAttackCollisionSampler.IsCollidingWith(mTarget.gameObject))
		{
			FXManager.Instance.PlayFX(mData.mMeleeAttackImpact, mTarget.transform.position, Vector3.zero, 1f);
		}
		MeleeHit(mVisualReference.mMeleeAttackCollisionSampler, Damage, false);
	}
	
	protected virtual void PlayAttackSound()
	{
		AudioManager.Instance.PlaySound("ScurrierWarrior_Attack_SFX", transform);
	}

	#endregion

	#region Whirlwind

	private void ResetWhirlWindCoolDown()
	{
		mWhirlwindCooldown = mData.mWhirlwindCoolDown;
	}
	
	private void WhirlWindCooldown()
	{
		if(mWhirlwindCooldown > 0.0f)
		{
			mWhirlwindCooldown -= Time.deltaTime;
		}
		else
		{
			// Skipped when already stepping in, so the trigger is not fired again.
			if (mVisualReference.mDistanceCollisionSampler.IsCollidingWith(mTarget.gameObject) && 
				!mStateMachine.CompareState(SCURRIER_WARRIOR_STATE.WHIRLWIND_STEP_IN))
			{
				ChangeState(SCURRIER_WARRIOR_STATE.WHIRLWIND_STEP_IN);
			}
		}
	}
	
	void ResetWhirlwindTimer()
	{
		mWhirlwindtimer = mData.mWhirlwindDuration;
	}
	
	void OnEnterWhirlwindStepIn()
	{
		mAnimator.SetTrigger("WhirlwindStepIn");
		
		AudioManager.Instance.PlaySound("ScurrierWarrior_SpecialAttack_SFX", transform.position);
	}
	
	/// <summary>
	/// Starts the spin: two effects attach to the trail point and the body, and hit-strength
	/// resistance is saved then raised to MAX on the data object.
	/// </summary>
	void WhirlwindStepInOver()
	{
		mAnimator.SetBool("IsSpinning", true);
		mWhirlwindTrailGO = FXManager.Instance.PlayFX(mData.mWhirlwindTrail, mVisualReference.mWhirlwindTrailPos.position).gameObject;
		mWhirlwindTrailGO.transform.SetParent(mVisualReference.mWhirlwindTrailPos);
		mWhirlwindSpinGO = FXManager.Instance.PlayFX(mData.mWhirlwindSpin, transform.position).gameObject;
		mWhirlwindSpinGO.transform.SetParent(transform);
		IsInvincible = true;
		IsImmuneToStatusEffect = true;
		m_HitStrenght = mData.HitStrengthResistance;
		mData.HitStrengthResistance = EHitStrength.MAX;
		ChangeState(SCURRIER_WARRIOR_STATE.WHIRLWIND_UPDATE);
	}
	
	/// <summary>
	/// Runs on FixedUpdate, where Time.deltaTime reports the fixed step. With the defaults of 7 s
	/// duration and 1 s hit frequency, the first hit lands after about a second and about seven
	/// land before the stun.
	/// </summary>
	void UpdateWhirlwind()
	{
		Chase();
		if(mWhirlwindtimer > 0f)
		{
			mWhirlwindtimer -= Time.deltaTime;
			WhirlwindDamageLoop();
		}
		else
		{
			ChangeState(SCURRIER_WARRIOR_STATE.STUNNED);
		}
	}

	/// <summary>
	/// Leaving the spin state always cleans up through KillWhirlwind.
	/// </summary>
	void ExitWhirlwind()
	{
		KillWhirlwind();
	}
	
	void WhirlwindDamageLoop()
	{
		// Counts the hit interval down and deals damage once it reaches zero, then refills it.
		if(mWhirlwindHitTimer > 0)
		{
			mWhirlwindHitTimer -= Time.deltaTime;
		}
		else
		{
			DealWhirlwindDamage();
			ResetWhirlwindDamageLoop();
		}
	}

	void ResetWhirlwindDamageLoop()
	{
		mWhirlwindHitTimer = mData.WhirlwindHitFrequency;
	}
	
	void DealWhirlwindDamage()
	{
		MeleeHit(mVisualReference.mWhirlwindCollisionSampler, mWhirlwindDamage, false);
	}

	#endregion

	#region Update states

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		if(mTarget != null)
		{
			WhirlWindCooldown();
			AttackCooldown();
			LookAtTarget();
			Chase();
		}
	}

	protected override void OnEnterHurt()
	{
		mAnimator.SetBool("IsRunning", false);
		base.OnEnterHurt();
	}

	protected override void OnEnterKO()
	{
		// Cleans up the spin before the base KO handling, clearing invincibility and pooling its
		// effects.
		KillWhirlwind();
		base.OnEnterKO();
	}

	#endregion

	#region Stunned state

	/// <summary>
	/// Stands still for mPostWhirlwindStunTime (3 s by default), then refills the stun timer for
	/// the next whirlwind and returns to idle.
	/// </summary>
	void UpdateStun()
	{
		mAnimator.SetBool("IsRunning", false);
		if(mStunTimer > 0)
		{
			mStunTimer -= Time.deltaTime;
		}
		else
		{
			ResetStunTimer();
			ChangeState(ENEMY_STATE.IDLE);
		}
	}

	void ResetStunTimer()
	{
		mStunTimer = mData.mPostWhirlwindStunTime;
	}

	#endregion

	#region Helper methods

	void KillWhirlwind()
	{
		IsInvincible = false;
		IsImmuneToStatusEffect = false;
		ResetWhirlwindTimer();
		ResetWhirlwindDamageLoop();
		ResetWhirlWindCoolDown();
		// Resistance is restored only when the spin effect exists, that is, after
		// WhirlwindStepInOver has run and saved it.
		if (mWhirlwindSpinGO != null)
		{
			mData.HitStrengthResistance = m_HitStrenght;
		}
		mAnimator.SetBool("IsSpinning", false);

		if(mWhirlwindTrailGO != null)
		{
			FXManager.Instance.AddToPool(mWhirlwindTrailGO, "CombatSpecific");
			mWhirlwindTrailGO = null;
		}
		if (mWhirlwindSpinGO != null)
		{
			FXManager.Instance.AddToPool(mWhirlwindSpinGO, "CombatSpecific");
			mWhirlwindSpinGO = null;
		}
	}

	void Chase()
	{
		// Chases only until the target is inside the distance sampler, which also gates both
		// attacks.
		if(!mVisualReference.mDistanceCollisionSampler.IsCollidingWith(mTarget.gameObject))
		{
			MoveTowards(mTarget.gameObject.transform.position);
			mAnimator.SetBool("IsRunning", true);
		}
		else
		{
			mAnimator.SetBool("IsRunning", false);
		}
	}

	protected override void OnDestroy()
	{
		mData.mMeleeAttackImpact.Dispose();
		base.OnDestroy();
	}

	public override void CancelAllAtacks()
	{
	}

	#endregion
}
