/*
 * Two-attack enemy driven by a state machine: a close-range dragon breath from three mouth
 * emitters, and a lobbed fireball at longer range. Idle picks the attack from two countdowns that
 * tick down while idle, while moving and in the ranged state. Moving hands back to idle as soon as
 * either attack is possible. Attack timing comes from animator callbacks: OnFireballLaunched
 * spawns the projectile, and the anticipation and start callbacks charge and fire the breath
 * emitters. Those emitters are stopped on leaving the breath state or on KO, and damage values
 * come from the level row of the enemy progression table.
 */
using UnityEngine;
using static FrimaEngine.StateMachineGame;
using FrimaEngine;

public class FirebreatherBloblin : EnemyController 
{
	public enum FIREBREATHER_BLOBLIN_STATE
	{
		RANGED_ATTACK = 9,
		DRAGON_BREATH, //10
	}
	
	// PRIVATE
	private FirebreatherBloblinData mData;
	private FirebreatherBloblinVisualReference m_Visual;
	private float m_DragonBreathCountdown;
	private float m_RangedAttackCountdown;
	private FireBreathAttack m_DragonBreathObject1;
	private FireBreathAttack m_DragonBreathObject2;
	private FireBreathAttack m_DragonBreathObject3;
	private int m_DragonBreathDamage;
	private int m_FireBallDamage;

	protected override void InitStateMachine() 
	{
		//Ranged
		mStateMachine.AddState( FIREBREATHER_BLOBLIN_STATE. RANGED_ATTACK, TypeActionState.OnEnter, OnEnterRangedAttack );
		mStateMachine.AddState( FIREBREATHER_BLOBLIN_STATE. RANGED_ATTACK, TypeActionState.Update, OnUpdateRangedAttack );
		// DragonBreath
		mStateMachine.AddState( FIREBREATHER_BLOBLIN_STATE. DRAGON_BREATH, TypeActionState.OnEnter, OnEnterDragonBreath );
		mStateMachine.AddState( FIREBREATHER_BLOBLIN_STATE. DRAGON_BREATH, TypeActionState.OnExit, OnExitDragonBreath );
		
		base.InitStateMachine();
	}

	public override void SetupEnemy( EEnemy aEnemyToSpawn, bool aVortexSpawning ) 
	{
		base.SetupEnemy( aEnemyToSpawn, aVortexSpawning );

		mData = GetData() as FirebreatherBloblinData;
		m_Visual = VisualReference as FirebreatherBloblinVisualReference;
		// Both countdowns start at their full cooldown, so no attack is available right after
		// setup; each mouth's FireBreathAttack reports hits through OnDragonBreathHit.
		m_DragonBreathCountdown = mData.m_DragonBreathCooldown;
		m_RangedAttackCountdown = mData.m_RangedAttackCooldown;

		m_DragonBreathObject1 = m_Visual.m_FireBreathMouth1.GetComponent<FireBreathAttack>();
		m_DragonBreathObject1.SetHitCallback(OnDragonBreathHit);
		m_DragonBreathObject2 = m_Visual.m_FireBreathMouth2.GetComponent<FireBreathAttack>();
		m_DragonBreathObject2.SetHitCallback(OnDragonBreathHit);
		m_DragonBreathObject3 = m_Visual.m_FireBreathMouth3.GetComponent<FireBreathAttack>();
		m_DragonBreathObject3.SetHitCallback(OnDragonBreathHit);
	}

	private void UpdateCooldowns()
	{
		m_DragonBreathCountdown -= Time.deltaTime;
		m_RangedAttackCountdown -= Time.deltaTime;
	}

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		UpdateCooldowns();
		if( mTarget == null || mData == null ) return;
		
		float dist = Vector3.Distance (transform.position, mTarget.transform.position);
		// Dragon breath wins when it is ready and in range. Example with a breath cooldown of 5
		// and a ranged cooldown of 2: after 2 s only the ranged attack can fire, and after 5 s the
		// breath takes priority if the target is inside the start range.
		if (DragonBreathCanBeCasted ()) 
		{	
			ChangeState(FIREBREATHER_BLOBLIN_STATE.DRAGON_BREATH);
			m_DragonBreathCountdown =  mData.m_DragonBreathCooldown;
		}
		else if( CanAttackRanged() )
		{
			m_RangedAttackCountdown = mData.m_RangedAttackCooldown;
			ChangeState(FIREBREATHER_BLOBLIN_STATE.RANGED_ATTACK); 
		}
		 // need to move
		else if( m_DragonBreathCountdown < 0 ) // dragon breath on cooldown
		{
			if( dist > mData.m_DragonBreathStartRange ) // out of dragon breath range
			{
				ChangeState(ENEMY_STATE.MOVING);	
			}
		}
		else if( dist > mData.m_RangedAttackRange ) // out of ranged attack range 
		{
			ChangeState(ENEMY_STATE.MOVING);
		}
	}
	
	private bool DragonBreathCanBeCasted()
	{
		if( m_DragonBreathCountdown > 0 ) 
			return false;

		float dist = Vector3.Distance (transform.position, mTarget.transform.position);
		return dist < mData.m_DragonBreathStartRange;
	}

	/// <summary>
	/// The ranged attack is allowed only while the breath is still counting down; once the breath
	/// is ready, the enemy waits for breath range or moves toward it.
	/// </summary>
	private bool CanAttackRanged()
	{
		if( m_DragonBreathCountdown <= 0 )
			return false;
		if( m_RangedAttackCountdown > 0 )
			return false;
		float dist = Vector3.Distance (transform.position, mTarget.transform.position);
		return dist < mData.m_RangedAttackRange;
	}
	
	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		UpdateCooldowns();
		LookAtTarget();
		// Idle decides which attack to use, so moving only hands control back.
		if(CanAttackRanged() || DragonBreathCanBeCasted()) 
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards (mTarget.transform.position);
		}		
	}
	
	protected override void OnEnterKO()
	{
		//Stop dragonbreath
		m_DragonBreathObject1.StopAttack();
		m_DragonBreathObject2.StopAttack();
		m_DragonBreathObject3.StopAttack();
		base.OnEnterKO();
	}

	/// <summary>
	/// The projectile is aimed at the target's position at the moment of launch and leaves from the
	/// fireball mouth; Init must come before Shoot because Shoot uses the ballistic height set
	/// there.
	/// </summary>
	private void OnFireballLaunched()
	{
		// Fire a firebolt
			if( !mTarget )
			{
				return;
			}
			//Spawn and shoot
			GameObject FB = FXManager.Instance.PlayFX(EFX.FIRE_SPIT, m_Visual.m_FireBallMouth.position, transform.forward, 0f).gameObject;
			FireBallProjectile Projectile = FB.GetComponent<FireBallProjectile>();
			Projectile.Init( this, m_FireBallDamage, mData.m_FireBallBallisticHeight);
			Projectile.Shoot( mTarget.transform.position, m_Visual.m_FireBallMouth.position, 3.0f );

			AudioManager.Instance.PlaySound( GetEnemyData().Name+"_Attack_SFX",transform );
	}

	protected void OnEnterRangedAttack()
	{
		LookAtTarget();
		mAnimator.SetTrigger("StartRangedAttack");
	}
	
	protected void OnUpdateRangedAttack()
	{
		LookAtTarget();
		UpdateCooldowns();
		// changing state is done on animator callbacks aka OnFireballLaunched
	}

	protected void OnEnterDragonBreath()
	{
		LookAtTarget();
		mAnimator.SetTrigger("StartDragonBreath");
		AudioManager.Instance.PlaySound( GetEnemyData().Name+"_SpecialAttack",transform );
		// Parenting after spawning keeps the glow following the glow point as the body moves.
		GameObject glow = FXManager.Instance.PlayFX(mData.m_DragonBreathGlow, m_Visual.m_GlowPos.position, Vector3.zero, 2f).gameObject;
		glow.transform.parent = m_Visual.m_GlowPos; // local non 0 position
	}

	// called by animator callbacks
	protected void OnDragonBreathAnticipation()
	{
		m_DragonBreathObject1.StartCharge( mData.m_DragonBreathMouthLight );
		m_DragonBreathObject2.StartCharge( mData.m_DragonBreathMouthLight );
		m_DragonBreathObject3.StartCharge( mData.m_DragonBreathMouthLight );
	}

	// called by animator callbacks
	protected void OnDragonBreathStart()
	{
		// Each emitter applies damage at the data's hit frequency through the hit callback
		// registered in SetupEnemy.
		m_DragonBreathObject1.StartAttack( mData.m_DragonBreathFire, mData.m_DragonBreathHitFrequency );
		m_DragonBreathObject2.StartAttack( mData.m_DragonBreathFire, mData.m_DragonBreathHitFrequency );
		m_DragonBreathObject3.StartAttack( mData.m_DragonBreathFire, mData.m_DragonBreathHitFrequency );
	}

	public void OnDragonBreathHit( CharacterController aCharacController )
	{
		// Every breath hit uses the level-based damage and no power color.
		HitData HD = new HitData(m_DragonBreathDamage, this, EPowerColor.NONE );
		aCharacController.ReceiveHit( HD );
	}

	protected void OnExitDragonBreath()
	{
		// Stops all three emitters whenever the breath state is left, however it ends.
		m_DragonBreathObject1.StopAttack();
		m_DragonBreathObject2.StopAttack();
		m_DragonBreathObject3.StopAttack();
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		EnemyProgressionTable table = GetEnemyData().ProgressionTable;
		EnemyLevelProgression row = table[Level];
		
		// Damage for both attacks is read per level, so it scales with the enemy's Level.
		m_DragonBreathDamage = (int)row["Dragon_Breath"];
		m_FireBallDamage = (int)row["Fireball"];
	}

	public override void CancelAllAtacks() 
	{
		
	}
}
