/*
 * Runs a melee spider that waits in idle, facing its target, until an attack cooldown runs out. It
 * then rushes until two collision samplers both touch the target, plays a leg attack, and returns
 * to idle with the cooldown reset. Damage goes through the damage sampler. On knock-out it leaves
 * an acid splash under itself. The states read the visual reference and data that SetupEnemy
 * caches.
 */
using UnityEngine;
using FrimaEngine;

public class SpiderGuard : EnemyController 
{

	public enum SPIDER_GUARD_STATE
	{
		RUSH = 9,
		MELEE_ATTACK
	}

	private SpiderGuardVisualReference mVisualReference;
	private float mAttackCooldown;
	private SpiderGuardData mData;
	private int mPoolDamage;

	protected override void InitStateMachine()
	{	
		mStateMachine.AddState(SPIDER_GUARD_STATE.RUSH, StateMachineGame.TypeActionState.OnEnter, OnEnterRush);	
		// Rush is checked and moved in FixedUpdate, so its range test runs on physics steps.
		mStateMachine.AddState(SPIDER_GUARD_STATE.RUSH, StateMachineGame.TypeActionState.FixedUpdate, UpdateRush);

		mStateMachine.AddState(SPIDER_GUARD_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
		
		base.InitStateMachine();

		//Forzamos a que entre en el estado Idle para inicializar el estado.
		if(!IsCrowdControlled())
		{	
			ChangeState(ENEMY_STATE.IDLE);
		}
	}
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		
		// Taken with GetComponent from this object, not from the VisualReference property.
		mVisualReference = this.GetComponent<SpiderGuardVisualReference>();
		mData = GetEnemyData() as SpiderGuardData;	
		mAttackCooldown = mData.mAttackCooldown;
	}
	
	private void RunAttackCooldown()
	{
		// For example, a cooldown of 1.5 drains over about 1.5 seconds of idle; once it is at or
		// below zero, every idle update asks for the rush state.
		if(mAttackCooldown > 0)
		{
			mAttackCooldown -= Time.deltaTime;
		}
		else
		{
			ChangeState(SPIDER_GUARD_STATE.RUSH);
		}
	}
	
	#region STATE FUNCTIONS
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		
		LookAtTarget();
		RunAttackCooldown();
	}

	private void OnEnterRush()
	{
		// If the target is already inside both samplers on entry, the rush is skipped and the
		// attack starts at once.
		if(mVisualReference.mDamageCollisionSampler.IsCollidingWith(mTarget.gameObject)
		   && mVisualReference.mDistanceCollisionSampler.IsCollidingWith(mTarget.gameObject))
		{
			ChangeState(SPIDER_GUARD_STATE.MELEE_ATTACK);
		}
		else
		{
			mAnimator.SetBool("IsRunning", true);
		}
	}

	private void UpdateRush()
	{
		if(mVisualReference.mDamageCollisionSampler.IsCollidingWith(mTarget.gameObject)
		   && mVisualReference.mDistanceCollisionSampler.IsCollidingWith(mTarget.gameObject))
		{
			mAnimator.SetBool("IsRunning", false);
			// MoveTowards below still runs on this same step after the switch.
			ChangeState(SPIDER_GUARD_STATE.MELEE_ATTACK);
		}
		
		MoveTowards(mTarget.gameObject.transform.position, false, true);
	}
	
	protected override void OnEnterHurt()
	{
		// Clears the running flag so the run animation does not carry into the hurt state.
		mAnimator.SetBool("IsRunning", false);
		
		base.OnEnterHurt();
	}
	
	#endregion
	
	#region ATACK FUNCTIONS
	private void OnEnterAttack()
	{
		mAnimator.SetTrigger("LegAttack");
	}
	
	protected virtual void DealDamage()
	{	
		// The impact effect is instantiated, not pooled, and only when the damage sampler touches
		// the target; otherwise a miss sound plays.
		if(mVisualReference.mDamageCollisionSampler.IsCollidingWith(mTarget.gameObject))
		{	
		    GameObject.Instantiate(mData.mMeleeAttackImpact.target, mTarget.transform.position, Quaternion.identity);

			MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGuard_Hurt_SFX", transform);
		}
		else
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGuard_Miss_SFX", transform);
		}

   		// MeleeHit runs whether or not the check above found the target.
   		MeleeHit(mVisualReference.mDamageCollisionSampler, Damage);
	}
	

	protected virtual void PlayAttackSound()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGuard_Attack_SFX", transform);
	}

	protected virtual void OnLegAttackDone()
	{	
		// Resetting here means the cooldown counts from the end of the attack.
		mAttackCooldown = mData.mAttackCooldown;
		ChangeState(ENEMY_STATE.IDLE);
	}
	#endregion	
	
	#region KO
	protected override void OnEnterKO()
	{
		base.OnEnterKO();
		PlaceAcidSplash();	
	}		
	
	private void PlaceAcidSplash()
	{
		//play SFX
		MonoSingleton<AudioManager>.Instance.PlaySound("SpiderGuard_SpecialAttack_SFX", transform);

		//Se intenta poner la mancha en el suelo
		Ray pos = new Ray(transform.position + Vector3.up, -Vector3.up);
		RaycastHit hit;
		// The ray starts one unit up; with no ground hit, the splash falls back to the spider's
		// own position, so a splash is made either way.
		if(Physics.Raycast(pos, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
		{
			creatAcidSplash(hit.point);
		}
		else
			creatAcidSplash(transform.position);

	}
	
	private void creatAcidSplash(Vector3 aSplashPos)
	{
		var acidBall = GameObject.Instantiate(mData.mAcidSplash.target, aSplashPos , Quaternion.identity) as GameObject;
		// Activated explicitly after instantiation, before its controller is set up.
		acidBall.SetActive(true);
		var acidController = acidBall.GetComponent<AcidSplash>();
		acidController.Init(mData, mPoolDamage, mData.AcidPuddleDuration, "SpiderGuard_AcidSplash");
	}

	#endregion	

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		
		EnemyProgressionTable table = GetEnemyData().ProgressionTable;
		EnemyLevelProgression progression = table[Level];
		// Pool damage for this level, which is passed to the splash on knock-out.
		mPoolDamage = progression["Damage_Pool"];
		
	}

	public override void CancelAllAtacks()
	{
	}

}
