/*
 * Runs a melee spider that walks to within four units of its target and swings once its attack
 * countdown runs out. It leaves a damaging fire trail behind it. When knocked out it explodes,
 * hitting knight colliders within a radius, and returns to the enemy pool. SetupEnemy reads the
 * data and starts the trail timer, OnExitSpawning attaches a flame, and the idle and moving
 * updates hand control back and forth by distance.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class SpiderFlamewalker : EnemyController 
{
	#region FIELDS

	public enum SPIDER_SLAMEWALKER_STATE
	{
		ATTACK = 9
	}

	private const float MELEE_RANGE = 4f;
	private SpiderFlamewalkerData m_Data=null;
	private float m_AttackCountdown;
	private int m_ExplosionDamage;
	private int m_FireTrailDamage;
	private GameObject m_FireTrail;
	private GameObject m_Fire;
	private SpiderFlamewalkerVisualReference m_VisualReference;

	#endregion

	#region FUNCTIONS

	protected override void InitStateMachine()
	{
		mStateMachine.AddState(SPIDER_SLAMEWALKER_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);

		base.InitStateMachine();
	}
	
	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		
		EnemyProgressionTable table = GetEnemyData().ProgressionTable;
		EnemyLevelProgression progression = table[Level];
		// Damage values are looked up by name in this level's row of the progression table.
		m_ExplosionDamage = progression["Explosion"];
		m_FireTrailDamage = progression["Fire Trail"];
	}
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		
		m_Data = GetData() as SpiderFlamewalkerData; 
		// The countdown starts full, so the first attack waits one full cooldown.
		m_AttackCountdown = m_Data.m_AttackCooldown;
		m_VisualReference = VisualReference as SpiderFlamewalkerVisualReference;
		// m_Data must be set before this line, because the coroutine reads the start delay as soon
		// as it starts.
		StartCoroutine(CreateFireTrail());
	}

	protected override void OnExitSpawning()
	{
		base.OnExitSpawning();

		m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, transform.position, Vector3.zero, 0f, "CombatSpecific").gameObject;
		m_Fire.transform.parent = m_VisualReference.m_FlameBase;
		// A zero local position pins the flame onto the flame-base transform.
		m_Fire.transform.localPosition = Vector3.zero;
	}

	private void UpdateCooldowns()
	{
		m_AttackCountdown -= Time.deltaTime;
	}
	
	protected override void OnUpdateIdle ()
	{
		base.OnUpdateIdle();
		
		// The countdown only ticks in the idle and moving states.
		UpdateCooldowns();
		
		if(mTarget == null)
		{
			return;
		}

		float distanceToEnemy = Vector3.Distance(transform.position, mTarget.transform.position);

		// For example, at 5 units it starts moving; at exactly 4 units it stays and attacks once
		// the countdown is at or below zero.
		if(distanceToEnemy > MELEE_RANGE)
		{	
			ChangeState (ENEMY_STATE.MOVING);
		}
		else if(m_AttackCountdown <= 0)
			{
				ChangeState (SPIDER_SLAMEWALKER_STATE.ATTACK);
			}

	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		
		UpdateCooldowns();

		if(mTarget == null)
		{
			ChangeState (ENEMY_STATE.IDLE);
			return;
		}

		LookAtTarget();

		float distanceToEnemy = Vector3.Distance(transform.position, mTarget.transform.position);
		
		// At exactly 4 units a moving spider keeps walking, since only a distance below 4 stops
		// it.
		if(distanceToEnemy < MELEE_RANGE)
		{	
			ChangeState (ENEMY_STATE.IDLE);
		}
		else
		{	
			MoveTowards(mTarget.transform.position, false, true);
		}
	}

	protected void OnEnterAttack()
	{
		// Resetting on entry starts the next cooldown as the swing begins.
		m_AttackCountdown = m_Data.m_AttackCooldown;
		LookAtTarget();
		mAnimator.SetTrigger("Attack");
	}

	protected void OnAttackHit()
	{
		CollisionSampler mMeleeAttackCollider = m_VisualReference.m_AttackCollision;
		// Hits whatever the visual reference's attack sampler holds, for the enemy's base Damage.
		MeleeHit (mMeleeAttackCollider, Damage);
	}

	protected override void OnEnterKO()
	{
		base.OnEnterKO();

		// Explode already returns the spider to the pool; the fire trail, if it was created, is
		// pooled after that.
		Explode(); 

		if(m_FireTrail)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_FireTrail, "CombatSpecific");
			m_FireTrail = null;
		}
	}

	public void PlaySoundAttack()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
	}

	private void Explode()
	{
		Collider[] aCollidersInRange;
		// Only colliders on the knight layer within the data radius are checked.
		aCollidersInRange = Physics.OverlapSphere(transform.position, m_Data.m_ExplosionRadius, (int)LayerMaskConstants.KNIGHT); 

		var fHitData = new HitData (m_ExplosionDamage, this, EPowerColor.NONE);
		fHitData.HitStrength= EHitStrength.STRONG;

		for(int i = 0, i_max = aCollidersInRange.Length; i < i_max; ++i) 
		{
			// A knight with several colliders in range is hit once per collider with the same
			// STRONG hit data.
			if(aCollidersInRange[i].GetComponent<HitableObject>() != null)
			{
				aCollidersInRange[i].GetComponent<HitableObject>().ReceiveHit(fHitData);
			}
		}

		MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform);

		// The flame attached in OnExitSpawning goes back to the pool before the explosion effect
		// plays.
		MonoSingleton<FXManager>.Instance.AddToPool(m_Fire , "CombatSpecific");
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.EXPLOSION_2, transform.position, Vector3.zero, 2.0f, "CombatSpecific");
		ReturnToPool(true);
	}

	private IEnumerator CreateFireTrail()
	{
		yield return new WaitForSeconds(m_Data.m_FireTrailStartDelay);

		m_FireTrail = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FireTrail, transform.position, UnityEngine.Quaternion.identity.eulerAngles, 0f, "CombatSpecific").gameObject;
		// Parented so the trail follows the spider as it moves.
		m_FireTrail.transform.SetParent(transform);
		// The trail deals this level's fire-trail damage at the data's hit frequency for its
		// duration, with this object as owner.
		m_FireTrail.GetComponent<DamageTrail>().init(m_Data.m_FireTrailHitFrequency, m_Data.m_FireTrailDuration, m_FireTrailDamage, "Fire_Hit_SFX", gameObject);
	}

	public override void CancelAllAtacks()
	{
	}

	#endregion

}
