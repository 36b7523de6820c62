/*
 * Controls a ranged goblin that keeps its target within spitting range, on top of
 * ExplodingGloblin's self-destruct. It backs away when the target is too close and chases when it
 * is too far. Idle decides: spit when the cooldown is done and the target is in range, retreat at
 * 60% of the range or closer, chase beyond the range. A fire effect is attached after spawning and
 * returned to the pool when the goblin explodes.
 */
using UnityEngine;
using FrimaEngine;

public class FireSpitterGloblin : ExplodingGloblin
{
    public enum FIRE_SPITTER_STATE
    {
        /// <summary>
        /// Starts at ENEMY_STATE.COUNT, after the base enemy states. SPIT_FIRE takes the next integer.
        /// </summary>
        MOVE_BACK = ENEMY_STATE.COUNT,
        SPIT_FIRE
    }

    FireSpitterGloblinData m_Data;
	FireSpitterGloblinVisualReference m_VisualReference;
	
	
    #region state machine
    protected override void InitStateMachine()
	{
		mStateMachine.AddState(FIRE_SPITTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveBack);
        mStateMachine.AddState(FIRE_SPITTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveBack);	
		mStateMachine.AddState(FIRE_SPITTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnExit, OnExitMoveBack);
		
		mStateMachine.AddState(FIRE_SPITTER_STATE.SPIT_FIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterSpitFire);
		
		base.InitStateMachine();
	}

	#endregion
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		
		m_Data 				= GetData() as FireSpitterGloblinData;
		m_VisualReference 	= VisualReference as FireSpitterGloblinVisualReference;
        // Both casts give null for data or visuals of another type, and this call would then
        // throw.
        SetupExplosion(m_Data.m_ExplosionDelay, m_Data.m_ExplosionRadius,m_ExplosionDamage, m_VisualReference.MainRenderer, m_VisualReference.m_SelfDestructMat);


        // Starts on full cooldown, so the first spit waits one whole m_SpitFireCooldown of
        // ticking.
        m_SpitFireCountdown = m_Data.m_SpitFireCooldown;
	}

    GameObject m_Fire;
    #region spawning
    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();
        m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, transform.position, Vector3.zero, 0, "CombatSpecific").gameObject;
        // Parented to the flame base with zero local offset so it moves with the goblin.
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }
    #endregion
    float m_SpitFireCountdown;
	void UpdateCooldowns()
	{
		m_SpitFireCountdown -= Time.deltaTime;
	}

    int m_ExplosionDamage;

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable lTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression lStuff = lTable[Level];

        m_ExplosionDamage    = lStuff["Explosion"];
    }

    bool CanSpitFire()
	{
		if(m_SpitFireCountdown > 0)
		{
			return false;
		}
		
		// Needs mTarget set. The range test is strict.
		return Vector3.Distance(transform.position, mTarget.transform.position) < m_Data.m_SpitFireRange;
	}
	
    #region idle
    protected override void OnUpdateIdle()
	{
		UpdateCooldowns();

		if(mTarget == null)
			return;
		
		if(CanSpitFire())
		{
            ChangeState(FIRE_SPITTER_STATE.SPIT_FIRE);
			m_SpitFireCountdown = m_Data.m_SpitFireCooldown;
		}
		else
		{
			var lDistance = Vector3.Distance(transform.position, mTarget.transform.position);
			
			// Example with m_SpitFireRange 10: at 6 or closer it retreats, beyond 10 it chases,
			// and between 6 and 10 it stays idle until the cooldown ends.
			if(lDistance <= m_Data.m_SpitFireRange * 0.6f)
			{
                ChangeState(FIRE_SPITTER_STATE.MOVE_BACK);
			}
			else if(lDistance > m_Data.m_SpitFireRange)
			{
				ChangeState(ENEMY_STATE.MOVING);
			}
		}
	}
    #endregion
    #region moving
    protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		UpdateCooldowns();
		LookAtTarget();
		
		var lDistance = Vector3.Distance(transform.position, mTarget.transform.position);
		
		// Stops chasing once the target is strictly inside range and hands the choice back to
		// idle.
		if(CanSpitFire() || lDistance < m_Data.m_SpitFireRange)
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards(mTarget.transform.position);
		}
	}
	
	#endregion
	
    #region move back

    protected void OnEnterMoveBack()
	{
        mAnimator.SetBool("IsMovingBack", true);
	}

	protected void OnExitMoveBack()
	{
         mAnimator.SetBool("IsMovingBack", false);
	}

    protected void OnUpdateMoveBack()
	{
		UpdateCooldowns();

		LookAtTarget();
		
		var lDistance = Vector3.Distance(transform.position, mTarget.transform.position);
		
		// Leaves the retreat once past 60% of the range, or earlier if a spit becomes possible.
		if(CanSpitFire() || lDistance > m_Data.m_SpitFireRange * 0.6f)
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
            // Aims 4 units straight away from the target, e.g. target at the origin and goblin at
            // (2,0,0) gives (6,0,0). That point is then replaced by the arena position
            // CombatManager returns for this collider.
            Vector3 dirToTarget = transform.position - mTarget.transform.position;
            Vector3 newPos = transform.position + dirToTarget.normalized * 4;
            newPos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), newPos, 0);
            MoveTowards(newPos, false, false);
		}
    }

    #endregion

    #region spit fire
    protected void OnEnterSpitFire()
	{
		LookAtTarget();
		mAnimator.SetTrigger("SpitFire");
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1, 0, 0);

    }


      protected void OnFireSpitted()
	{
        // Spawns the fire-spit projectile at the mouth, facing forward, and launches it at the
        // target's current position with this enemy's Damage.
        GameObject fireBall = MonoSingleton<FXManager>.Instance.PlayFX(EFX.FIRE_SPIT, m_VisualReference.m_Mouth.transform.position, transform.forward, 0, "CombatSpecific").gameObject;
        FireBallProjectile fb = fireBall.GetComponent<FireBallProjectile>();
		fb.Init(this, Damage, 4f);     
		fb.Shoot(mTarget.transform.position, m_VisualReference.m_Mouth.transform.position, 2f);
	}
	
	#endregion

    #region hooks

    public void SpawnDust()
    {
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, transform.position, Vector3.forward, 1, "CombatSpecific");
    }

    #endregion
    #region explode

    protected override void Explode()
    {
        // The attached fire goes back to the FX pool before the base explosion runs.
        MonoSingleton<FXManager>.Instance.AddToPool(m_Fire, "CombatSpecific");
        base.Explode();
    }
    #endregion
}
