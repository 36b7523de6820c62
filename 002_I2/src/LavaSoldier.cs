/*
 * Runs a melee enemy through a state machine that adds normal-attack, move-toward-player and
 * charged-attack states to the inherited idle state. Two countdown coroutines run side by side and
 * force the normal and charged attacks when they reach zero. Both countdowns stop advancing while
 * mPauseCooldown is set by an attack state. The hit callbacks damage knights found by the weapon's
 * collision sampler, and the done callbacks return to idle. SetupEnemy must run before
 * StartCombat, because the countdowns read mData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class LavaSoldier : EnemyController
{
	/// <summary>
	/// The implicit numbering gives NORMAL_ATTACK 9, MOVE_TOWARDS_PLAYER 10 and CHARGED_ATTACK 11.
	/// </summary>
	public enum LAVA_SOLDIER_STATE
	{
		NORMAL_ATTACK = 9,
		MOVE_TOWARDS_PLAYER,
		CHARGED_ATTACK,
	}
	
	/// <summary>
	/// Seconds left before RunAttackCooldown forces NORMAL_ATTACK. It only decreases while
	/// mPauseCooldown is false.
	/// </summary>
	private float mAttackCountDown;
	private float mChargedAttackCountDown;
	
	private LavaSoldierData mData = null;
	
	private int mChargedAttackDamage = 0;
	/// <summary>
	/// Set when either attack state is entered, so neither countdown advances during an attack.
	/// Cleared on attack exit and on idle entry.
	/// </summary>
	private bool mPauseCooldown = false;
	
	/// <summary>
	/// Makes the NormalAttack trigger fire only once per stay in the normal-attack state.
	/// </summary>
	private bool m_NormalAttackDone = false;
	
	/// <summary>
	/// The charged attack has no update handler and leaves only through OnChargedAttackDone. The
	/// base setup runs after these registrations, and the soldier then starts by moving toward the
	/// player.
	/// </summary>
	protected override void InitStateMachine()
	{
		mStateMachine.AddState(LAVA_SOLDIER_STATE.NORMAL_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterNormalAttack);
		mStateMachine.AddState(LAVA_SOLDIER_STATE.NORMAL_ATTACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateNormalAttack);
		mStateMachine.AddState(LAVA_SOLDIER_STATE.NORMAL_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitNormalAttack);
		
		mStateMachine.AddState(LAVA_SOLDIER_STATE.CHARGED_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterChargedAttack);
		mStateMachine.AddState(LAVA_SOLDIER_STATE.CHARGED_ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitChargedAttack);
		
		mStateMachine.AddState(LAVA_SOLDIER_STATE.MOVE_TOWARDS_PLAYER, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveTowardsTarget);
		mStateMachine.AddState(LAVA_SOLDIER_STATE.MOVE_TOWARDS_PLAYER, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveTowardsTarget);
		mStateMachine.AddState(LAVA_SOLDIER_STATE.MOVE_TOWARDS_PLAYER, StateMachineGame.TypeActionState.OnExit, OnExitMoveTowardsTarget);

		base.InitStateMachine();
		ChangeState(LAVA_SOLDIER_STATE.MOVE_TOWARDS_PLAYER);
		
	}

	/// <summary>
	/// Also clears the pause and hides the weapon effects, which matters when an attack ends by a
	/// path other than its done callback.
	/// </summary>
	protected override void OnEnterIdle()
	{
		mPauseCooldown = false;
		(VisualReference as LavaSoldierVisualReference).m_WeaponTrail.SetActive(false);
		(VisualReference as LavaSoldierVisualReference).m_WeaponGlow.SetActive(false);
		base.OnEnterIdle();
	}

	private void OnEnterChargedAttack()
	{
		mPauseCooldown = true;
		
		(VisualReference as LavaSoldierVisualReference).m_WeaponGlow.SetActive(true);
		(VisualReference as LavaSoldierVisualReference).m_WeaponTrail.SetActive(true);
		
		mAnimator.SetTrigger("ChargedAttack");
	}
	
	private void OnPlayChargingSound()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaSoldier_SpecialAttack_SFX", transform);
	}
	
	/// <summary>
	/// Uses the level-based mChargedAttackDamage. Each knight hit that has a KnightController is
	/// also knocked back with strength 10.
	/// </summary>
	private void OnChargedAttackHit()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaSoldier_SpecialAttack_Hit_SFX", transform);
		
		var KnightsHits = (VisualReference as LavaSoldierVisualReference).AttackHitSampler.GetCollisions(LayerMaskConstants.KNIGHT);
		
		for(int i = KnightsHits.Count - 1; i >= 0; --i)
		{
			var knight = KnightsHits[i];
			
			knight.GetComponent<HitableObject>().ReceiveHit(new HitData(mChargedAttackDamage, this));
			
			// This is the unnormalized offset. It orients the FX as it is and is normalized only
			// for the knockback.
			var hitDirection = knight.transform.position - transform.position;
			
			MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_CHARGE_IMPACT, knight.transform.position, hitDirection);
			
			KnightController kc = knight.GetComponent<KnightController>();
			if(kc != null)
			{
				kc.KnockBack(hitDirection.normalized, 10);
			}
		}
	}
	
	private void OnChargedAttackDone()
	{
		ChangeState(ENEMY_STATE.IDLE);
		(VisualReference as LavaSoldierVisualReference).m_WeaponTrail.SetActive(false);
		(VisualReference as LavaSoldierVisualReference).m_WeaponGlow.SetActive(false);
	}
	
	private void OnExitChargedAttack()
	{
		MonoSingleton<AudioManager>.Instance.StopSound("LavaSoldier_SpecialAttack_SFX");
		mPauseCooldown = false;
		StopCoroutine("ChargeAttack");
	}
	
	private void OnEnterNormalAttack()
	{
		m_NormalAttackDone = false;
		mPauseCooldown = true;

		// If the target is out of reach on entry, OnUpdateNormalAttack fires the attack on the
		// next fixed update anyway, without this range check.
		if(CanAttackTarget())
		{
			NormalAttack();
		}
	}
	
	private void OnUpdateNormalAttack()
	{
		// After NormalAttack sets the flag, later updates do nothing until OnNormalAttackDone
		// leaves the state.
		if(m_NormalAttackDone) return;
			
		mAnimator.SetBool("IsRunning", false);
		NormalAttack();
	}

	public override void GetHurt()
	{
		base.GetHurt();
		
		// This also ends both countdown coroutines. Both are restarted below, the charged-attack
		// countdown keeping its remaining time.
		StopAllCoroutines();
		
		mAnimator.ResetTrigger("NormalAttack");
		mAnimator.ResetTrigger("ChargedAttack");
		mAnimator.SetBool("IsRunning", false);
		
		// The normal countdown gets a fresh random value, while the charged countdown resumes with
		// the time it had left.
		RandomizeAttackCountDown();
		StartCoroutine("RunChargedAttackCooldown");
	}

	private void OnExitNormalAttack()
	{
		mPauseCooldown = false;
	}
	
	protected bool CanAttackTarget()
	{
		// Requires mTarget to be non-null.
		return (VisualReference as LavaSoldierVisualReference).AttackHitSampler.IsCollidingWith(mTarget.gameObject);
	}
	
	private void NormalAttack()
	{
		m_NormalAttackDone = true;
		mAnimator.SetTrigger("NormalAttack");
	}

	public override void SetupEnemy( EEnemy aEnemyToSpawn, bool aVortexSpawning )
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		
		mData = GetEnemyData() as LavaSoldierData;
	}

	public override void StartCombat()
	{
		RandomizeAttackCountDown();
		RandomizeChargedAttackCountDown();
		
		base.StartCombat();
	}
	
	/// <summary>
	/// Yields one frame before each decrement. For example, a countdown of 2.0 at 60 frames per
	/// second ends after about 120 unpaused frames. It then forces NORMAL_ATTACK from whatever
	/// state is current and starts the next cycle.
	/// </summary>
	private IEnumerator RunAttackCooldown()
	{
		while(mAttackCountDown > 0.0f)
		{
			yield return null;
			
			if(!mPauseCooldown)
			{
				mAttackCountDown -= Time.deltaTime;
			}
		}
		
		ChangeState(LAVA_SOLDIER_STATE.NORMAL_ATTACK);
		RandomizeAttackCountDown();
	}
	
	private void OnEnterMoveTowardsTarget()
	{
		mAnimator.SetBool("IsRunning", true);
	}

	/// <summary>
	/// The soldier idles below 3 units, and idle sends it moving again only beyond 4 units. This
	/// gap keeps the two states from flipping every frame; at 3.5 units the soldier stays in its
	/// current state.
	/// </summary>
	private void OnUpdateMoveTowardsTarget()
	{
		var distToTarget = Vector3.Distance(transform.position, mTarget.transform.position);
		if(distToTarget < 3f)
		{
			LookAtTarget();
			ChangeState(ENEMY_STATE.IDLE);
			mAnimator.SetBool("IsRunning", false);
		}
		else {
			mAnimator.SetBool("IsRunning", true);
			MoveTowards(mTarget.transform.position, true, true);
		}
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		
		LookAtTarget();
		
		var distToTarget = Vector3.Distance(transform.position, mTarget.transform.position);
		if(distToTarget > 4f)
		{
			ChangeState(LAVA_SOLDIER_STATE.MOVE_TOWARDS_PLAYER);
		}
	}

	private void OnExitMoveTowardsTarget()
	{
		mAnimator.SetBool("IsRunning", false);
	}

	
	private void RandomizeAttackCountDown()
	{
		// Stopping by name first keeps only one RunAttackCooldown running at a time.
		StopCoroutine("RunAttackCooldown");
		mAttackCountDown = UnityEngine.Random.Range(mData.MinNormalAttackCooldown, mData.MaxNormalAttackCooldown);
		StartCoroutine("RunAttackCooldown");
	}

	
	private void RandomizeChargedAttackCountDown()
	{
		StopCoroutine( "RunChargedAttackCooldown" );
		// Both bounds are 3, so the charged countdown is always 3 seconds.
		mChargedAttackCountDown = UnityEngine.Random.Range(3f, 3f);
		StartCoroutine( "RunChargedAttackCooldown" );
	}
	
	private IEnumerator RunChargedAttackCooldown()
	{
		while(mChargedAttackCountDown > 0.0f)
		{
			yield return null;
			
			if(!mPauseCooldown)
			{
				mChargedAttackCountDown -= Time.deltaTime;
			}
		}
		
		ChangeState(LAVA_SOLDIER_STATE.CHARGED_ATTACK);
		RandomizeChargedAttackCountDown();
	}

	/// <summary>
	/// Uses the inherited Damage and, unlike the charged hit, applies no knockback.
	/// </summary>
	public void OnNormalAttackHit()
	{
		
		MonoSingleton<AudioManager>.Instance.PlaySound("LavaSoldier_Attack_SFX", transform);
		
		
		var KnightsHits = (VisualReference as LavaSoldierVisualReference).AttackHitSampler.GetCollisions(LayerMaskConstants.KNIGHT);
		for(int i = KnightsHits.Count - 1; i >= 0; --i)
		{
			var hitDirection = KnightsHits[i].transform.position - transform.position;
			
			MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_NORMAL_IMPACT, KnightsHits[i].transform.position, hitDirection);
			
			KnightsHits[i].GetComponent<HitableObject>().ReceiveHit(new HitData(Damage, this));
		}
	}
	
	public void OnNormalAttackDone()
	{
		ChangeState(ENEMY_STATE.IDLE);
	}
	
	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		EnemyProgressionTable enemyProgressionTable = GetEnemyData().ProgressionTable;
		// The stats come from the progression entry for the current Level.
		EnemyLevelProgression levelProgression = enemyProgressionTable[Level];
		
		mChargedAttackDamage = levelProgression["Assault_Damage"];
	}
	
	public override void CancelAllAtacks()
	{
	}
	
}
