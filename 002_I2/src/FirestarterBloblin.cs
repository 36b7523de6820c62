/*
 * Rolling fire enemy built on the pounding behaviour: it starts in the moving state, rolls toward
 * its target with a looping sound, and stops in idle once within pound range. One countdown ticks
 * while moving and while idle. When it drops below zero in range, the pound state resets it and
 * starts the pound. Each landing raycasts to the ground and spawns a damaging pillar of flame
 * there. A fire effect attached when spawning ends is stopped on KO and returned to the pool with
 * the enemy.
 */
using UnityEngine;
using static FrimaEngine.StateMachineGame;
using FrimaEngine;

public class FirestarterBloblin : PoundingBloblin 
{
	public enum FIRESTARTER_BLOBLIN_STATE
	{
		POUND_ATTACK = 9, 
	}

	// PRIVATE ---------------------------------------------------------
	float mAttackCountDown;
	EHitStrength mInitialHitResistance;
	FirestarterBloblinData m_Data;
	AudioObject mRollingSFX;
	int m_PillarOfFlameDamage;
	FirestarterBloblinVisualReference m_Visual;
	GameObject m_Fire;

	protected override void InitStateMachine() 
	{
		mStateMachine.AddState( FIRESTARTER_BLOBLIN_STATE.POUND_ATTACK, TypeActionState.OnEnter, OnEnterPoundAttack );
		mStateMachine.AddState( FIRESTARTER_BLOBLIN_STATE.POUND_ATTACK, TypeActionState.OnExit, OnExitPoundAttack );

		base.InitStateMachine();
		ChangeState( ENEMY_STATE.MOVING ); // spawned bloblin start moving instead of idle
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		// Pillar damage is a fixed value, not read from the progression table.
		m_PillarOfFlameDamage = 20;
	}

	public override void SetupEnemy( EEnemy aEnemyToSpawn, bool aVortexSpawning ) 
	{
		base.SetupEnemy( aEnemyToSpawn, aVortexSpawning );

		m_Data = GetEnemyData() as FirestarterBloblinData;
		m_Visual = VisualReference as FirestarterBloblinVisualReference;
		mAttackCountDown = m_Data.m_PoundAttackCooldown;
		InitPoundingGoblin( m_Data.m_PoundDuration, Damage, 5, EEnemy.FIRESPITTER_GLOBLIN );
	}

	protected override void OnExitSpawning()
	{
		base.OnExitSpawning();

		// Spawn Fire here
		m_Fire = FXManager.Instance.PlayFX(EFX.GENERIC_BLOBLIN_FIRE_LARGE, transform.position, Vector3.zero, 0f ).gameObject;
		m_Fire.transform.parent = m_Visual.m_FlameBase;
		m_Fire.transform.localPosition = Vector3.zero;
	}

	protected override void OnEnterMoving()
	{
		base.OnEnterMoving();
		mRollingSFX = AudioManager.Instance.PlaySound( "Bloblin_Rolling_SFX",transform ) as AudioObject;
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		// The countdown keeps running while chasing, so the enemy can pound right away on arrival.
		mAttackCountDown -= Time.deltaTime;
		LookAtTarget();

		float dist = Vector3.Distance (transform.position, mTarget.transform.position);
		if (dist < m_Data.m_PoundAttackRange)  
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards(mTarget.transform.position, true );
		}
	}

	protected override void OnExitMoving()
	{
		base.OnExitMoving();
		// PlaySound's result is cast with as, so it can be null.
		if( mRollingSFX != null )
			mRollingSFX.Stop();
	}

	protected override void OnUpdateIdle()
	{
		mAttackCountDown -= Time.deltaTime;
		LookAtTarget();

		float dist = Vector3.Distance (transform.position, mTarget.transform.position);
		if (dist > m_Data.m_PoundAttackRange)  // check if target too far for attack
		{
			ChangeState(ENEMY_STATE.MOVING);
		}
		else if( mAttackCountDown < 0 ) // check for attack readiness
		{
			// Example: with a 3 s cooldown, reaching range 1 s after the last pound means two more
			// seconds in idle before the next pound.
			ChangeState( FIRESTARTER_BLOBLIN_STATE.POUND_ATTACK );
		}

		base.OnUpdateIdle();
	}

	private void OnEnterPoundAttack()
	{
		mAttackCountDown = m_Data.m_PoundAttackCooldown;
		//Pound.
		PoundAttack();
	}

	protected override void OnLand()
	{
		base.OnLand();
		//This happens when we get to the ground
		//Send a Raycast and check where we are on the ground.
		Ray ray = new Ray( transform.position + Vector3.up, -Vector3.up );
		RaycastHit hit;
		if( Physics.Raycast( ray, out hit, Mathf.Infinity, 1024 ) )
		{
			Vector3 GroundPosition = hit.point;
			GameObject fire = FXManager.Instance.PlayFX( m_Data.m_PillarOfFlame, GroundPosition, Vector3.forward, 3f ).gameObject;
			PillarOfFlame flame = fire.GetComponent<PillarOfFlame>();
			// The pillar then deals damage by itself on a timer; this enemy only supplies the
			// hitter, interval and damage.
			flame.Init( this, m_Data.m_PillarOfFlameHitFrequency, m_PillarOfFlameDamage, "CombatSpecific" );
			AudioManager.Instance.PlaySound( GetEnemyData().Name+"_SpecialAttack_SFX",transform );
		}
	}

	// this is done when pound animation ends
	private void OnExitPoundAttack()
	{

	}
	
	protected override void OnEnterKO()
	{
		EndAllStatusEffect();

		AudioManager.Instance.PlaySound( GetEnemyData().Name + "_Death_SFX", transform );
		StartCoroutine( DestroyAndSpawnGoblin() );
		AudioManager.Instance.PlaySound("Bloblin_Explode_SFX", transform );
		// This only stops the flames; the object stays parented and goes back to the pool in
		// OnEnterPool.
		FXManager.Instance.StopParticleEmitters(m_Fire); // stop flames if there are some
	}

	public override void OnEnterPool()
	{
		FXManager.Instance.AddToPool( m_Fire );
		base.OnEnterPool();
	}
}
