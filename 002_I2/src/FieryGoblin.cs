/*
 * Drives a goblin that chases its target and melee-attacks once its collision sampler touches it,
 * on top of ExplodingGloblin's self-destruct setup. Idle and moving updates share one attack
 * cooldown and switch to MELEE_ATTACK on contact. The melee state fires one animation trigger per
 * entry after the cooldown runs out, and MeleeAttackDone returns it to idle. A fire effect is
 * attached after spawning and given back to the FX pool on KO.
 */
using UnityEngine;
using FrimaEngine;

public class FieryGoblin : ExplodingGloblin
{
    public enum FIERY_GOBLIN_STATE
    {
        /// <summary>
        /// Starts at ENEMY_STATE.COUNT, after the base enemy states.
        /// </summary>
        MELEE_ATTACK = ENEMY_STATE.COUNT
    }

	FieryGoblinData 			mData;
	FieryGoblinVisualReference 	m_VisualRef;

	/// <summary>
	/// Seconds until the next swing. It ticks in idle, moving and melee, and is re-rolled between
	/// 0.5 and 2.5 after each swing.
	/// </summary>
	float mAttackCD;
	bool mAttackTriggered;

	int mExplosionDamage;
    GameObject m_Fire;

    #region state machine
    protected override void InitStateMachine()
	{
        mStateMachine.AddState(FIERY_GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMeleeAttack);
        mStateMachine.AddState(FIERY_GOBLIN_STATE.MELEE_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateMeleeAttack);
		
		base.InitStateMachine();
	}

    
    private void OnEnterMeleeAttack()
	{
		// Cleared on every entry so the cooldown can tick again until the next swing is triggered.
		mAttackTriggered = false;
	}
    
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		mAttackCD -= Time.deltaTime;
		
		if(mTarget != null)
		{
			if(m_VisualRef.CollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
                ChangeState(FIERY_GOBLIN_STATE.MELEE_ATTACK);
			}
			else
			{
                ChangeState(ENEMY_STATE.MOVING);  
			}
		}
	}

    
    protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();

		LookAtTarget();
		mAttackCD -= Time.deltaTime;
        
		if(mTarget != null)
		{
			if(m_VisualRef.CollisionSampler.IsCollidingWith(mTarget.gameObject))
			{
                ChangeState(FIERY_GOBLIN_STATE.MELEE_ATTACK);
			}
			else
			{
				MoveTowards(mTarget.transform.position, false);
            }
		}

	}

	public void SpawnDust()
	{
        MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, transform.position, Vector3.forward, 1, "CombatSpecific", -1);
	}
    #endregion

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // Both casts give null for data or visuals of another type, and SetupExplosion below would
        // then throw.
        mData       = GetEnemyData() as FieryGoblinData;
		m_VisualRef = VisualReference as FieryGoblinVisualReference;

		// The first renderer in the list gets the self-destruct material, so the list must not be
		// empty.
		SetupExplosion(mData.ExplosionDelay, mData.ExplosionRadius, mExplosionDamage, m_VisualRef.RendererList[0], m_VisualRef.m_SelfDestructMat);	
	}

    #region spawning
    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();
        m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, transform.position, Vector3.zero, 0, "CombatSpecific", -1).gameObject;
        // Parenting to the flame origin with zero local offset makes the fire move with the
        // goblin.
        m_Fire.transform.parent        = m_VisualRef.m_SelfFireOrigin;
        m_Fire.transform.localPosition = Vector3.zero;
    }
    #endregion

    #region melee attack
    protected void OnUpdateMeleeAttack()
	{
		// Example: with 0.3 s left, the cooldown reaches zero a few frames in. The trigger fires
		// once and a new cooldown is rolled, and because mAttackTriggered stays true, that
		// cooldown stays frozen for the rest of this state.
		if(mAttackCD <= 0)
		{
			mAttackTriggered = true;
			LookAtTarget();
			mAnimator.SetTrigger("MeleeAttack");
			RandomizeAttackCD();
		}
		else if(!mAttackTriggered)
		{
			mAttackCD -= Time.deltaTime;
		}
	}

	void MeleeAttackDone()
	{
        // A stun or KO that began mid-swing keeps its state instead of being replaced by idle.
        if ( mStateMachine.CompareState(ENEMY_STATE.CROWD_CONTROLLED) || mStateMachine.CompareState(ENEMY_STATE.KO) )
        {
            return;
        }

        ChangeState(ENEMY_STATE.IDLE);
	}

	void RandomizeAttackCD()
	{
		mAttackCD = Random.Range(0.5f, 2.5f); 
	}

	void OnMeleeHit()
	{
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1, 0, 0);

        CollisionSampler sampler = m_VisualRef.CollisionSampler;
		MeleeHit(sampler, Damage, m_isCreatedByPower);
    }
    #endregion

    //ovewrite this function to execute something when the object get reseted from the pool
    public override void OnExitPool()
	{	
		//randomize melee attack
		RandomizeAttackCD();
		base.OnExitPool();
	}

	//react to projectiles
	public override void ReceiveHit(HitData aHitData)
	{
		base.ReceiveHit(aHitData);

		if(aHitData.Hitter != null)
		{
            transform.LookAt(aHitData.Hitter.transform.position, Vector3.up);   
		}
    }

    protected override void OnEnterKO()
    {
        // The attached fire goes back to the FX pool before base KO handling runs.
        MonoSingleton<FXManager>.Instance.AddToPool(m_Fire, "CombatSpecific");

        base.OnEnterKO();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable lTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression lStuff = lTable[Level];

        // Read for the current Level from the progression table. SetupEnemy passes it to
        // SetupExplosion.
        mExplosionDamage    = lStuff["Explosion_Damage"];
    }
}
