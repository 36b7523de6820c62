/*
 * Runs a scorpion that chooses between a fire beam, a lobbed tail bomb, a claw swipe and walking
 * toward its target. Idle makes the choice: beam countdown first, then whether a bomb can be
 * thrown, then melee range, otherwise move. Moving drops back to idle as soon as any option opens.
 * The beam goes from PREPARE_BEAM to LAUNCH_BEAM through OnBeamFired, deals ticking damage for
 * five seconds, then spends three seconds in RECOVER_FROM_BEAM before idle. The bomb and claw
 * states only start animations, and the hooks OnThrowBomb and OnClawsAttackSnap do the spawning
 * and hitting.
 */
using UnityEngine;
using FrimaEngine;

public class FireScorpion : EnemyController
{
    public enum FIRE_SCORPION_STATE
    {
        /// <summary>
        /// The next states take the integer values that follow the base enemy states, from ENEMY_STATE.COUNT.
        /// </summary>
        PREPARE_BEAM = ENEMY_STATE.COUNT,
        LAUNCH_BEAM,
        RECOVER_FROM_BEAM,
        THROW_BOMB,
        CLAWS_ATTACK
    }

    private	FireScorpionData	mData;
    /// <summary>
    /// Distance in world units below which a tail bomb may be thrown.
    /// </summary>
    private const float TAIL_BOMB_RANGE = 10.0f;
    /// <summary>
    /// Idle picks the claw attack at this distance or closer when neither beam nor bomb is ready.
    /// </summary>
    private const float MELEE_RANGE = 3.0f;

    int         m_TailBombDamage;
    int         m_BeamDamage;

    /// <summary>
    /// Seconds until each special may be used. Both tick only in the idle, moving and claw states.
    /// </summary>
    float       m_BeamCountdown;
    float       m_TailBombCountdown;

    const float BEAM_DURATION           = 5.0f;
    const float BEAM_RECOVERY_DURATION  = 3f;

    /// <summary>
    /// Shared by launch and recovery: it counts beam time, then, after a reset to zero, recovery
    /// time.
    /// </summary>
    float       m_CurrentBeamTimer;

    float       m_BeamDoTCooldown;

    GameObject  m_BeamGameObject;
    GameObject  m_TailBombObject;
    #region state machine
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(FIRE_SCORPION_STATE.PREPARE_BEAM, StateMachineGame.TypeActionState.OnEnter, OnEnterPrepareBeam);
        mStateMachine.AddState(FIRE_SCORPION_STATE.LAUNCH_BEAM, StateMachineGame.TypeActionState.Update, OnUpdateLaunchBeam);
        mStateMachine.AddState(FIRE_SCORPION_STATE.LAUNCH_BEAM, StateMachineGame.TypeActionState.OnExit, OnExitLaunchBeam);

        mStateMachine.AddState(FIRE_SCORPION_STATE.RECOVER_FROM_BEAM, StateMachineGame.TypeActionState.Update, OnUpdateRecoverFromBeam);

        mStateMachine.AddState(FIRE_SCORPION_STATE.THROW_BOMB, StateMachineGame.TypeActionState.OnEnter, OnEnterThrowBomb);
        mStateMachine.AddState(FIRE_SCORPION_STATE.THROW_BOMB, StateMachineGame.TypeActionState.Update, OnUpdateThrowBomb);
        

        mStateMachine.AddState(FIRE_SCORPION_STATE.CLAWS_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterClawsAttack);
        mStateMachine.AddState(FIRE_SCORPION_STATE.CLAWS_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateClawsAttack);

        base.InitStateMachine();
    }

    #endregion

    
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        mData = GetData() as FireScorpionData;
		
		// Both specials start on full cooldown, so with the default 20 s the first beam needs at
		// least 20 s of ticking.
		m_BeamCountdown    = mData.m_FireBeamCooldown;
		m_TailBombCountdown = mData.m_BombCooldown;
    }


    #region general behaviours
    void UpdateCooldowns()
	{
		m_BeamCountdown -= Time.deltaTime;
		m_TailBombCountdown -= Time.deltaTime;
	}
	
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		UpdateCooldowns();

		if(mTarget == null)
			return;

		var lDistance = Vector3.Distance(transform.position, mTarget.transform.position);

		// The order sets priority. Example: target 2 units away, beam countdown 5, bomb ready: the
		// bomb wins over the claws because 2 is also under 10. Each countdown is reset when its
		// state is chosen.
		if(m_BeamCountdown <= 0)
		{
            ChangeState(FIRE_SCORPION_STATE.PREPARE_BEAM);
			m_BeamCountdown = mData.m_FireBeamCooldown;
		}
		else if(BombCanBeLaunched())
		{
            LookAtTarget();
            ChangeState(FIRE_SCORPION_STATE.THROW_BOMB);
			m_TailBombCountdown = mData.m_BombCooldown;
		} 
		else if(lDistance <= MELEE_RANGE)
		{
            ChangeState(FIRE_SCORPION_STATE.CLAWS_ATTACK);
		}
		else
		{
			ChangeState(ENEMY_STATE.MOVING);
		}
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		UpdateCooldowns();
		if(mTarget == null)
		{
			ChangeState(ENEMY_STATE.IDLE);
			return;
		}
		LookAtTarget();
		
		var lDistance = Vector3.Distance(transform.position, mTarget.transform.position);
		
		// Returns to idle once any attack is available, so idle makes the choice; otherwise it
		// keeps walking.
		if(lDistance <= MELEE_RANGE || m_BeamCountdown <= 0 || BombCanBeLaunched()) 
		{
			ChangeState(ENEMY_STATE.IDLE);
		}
		else
		{
			MoveTowards(mTarget.transform.position);
		}
	}

    protected override void OnEnterKO()
    {
        // A beam cut short by a KO goes back to the FX pool here and the reference is cleared.
        if (m_BeamGameObject)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_BeamGameObject, "CombatSpecific");
            m_BeamGameObject = null;
        }

        base.OnEnterKO();
    }
    #endregion

    #region Hooks
    void OnClawsAttackSnap()
	{
		CollisionSampler sampler = (VisualReference as FireScorpionVisualReference).ClawCollisionSampler;
        MeleeHit(sampler, Damage, false);
        MonoSingleton<FXManager>.Instance.PlayFX(mData.m_AttackImpact, (VisualReference as FireScorpionVisualReference).Claws.transform.position, Vector3.zero, 2, "CombatSpecific");
    }

    protected void OnEnterClawsAttack()
	{
        mAnimator.SetTrigger("ClawsAttack");
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1, 0, 0);
    }

    protected void OnUpdateClawsAttack()
    {
        // Cooldowns keep ticking during the swing, unlike in the bomb and beam states.
        UpdateCooldowns();
        LookAtTarget();
    }

    #endregion

        #region Bombs
    protected void OnEnterThrowBomb()
    {
        mAnimator.SetTrigger("TailBombAttack");
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform, 1, 0, 0);
    }

    void OnThrowBomb()
    {
        // Spawns the bomb at the tail anchor and aims it at the target's position at this moment.
        // The scorpion data is passed on for the bomb's impact and explosion effects.
        m_TailBombObject = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_TailBombBall, (VisualReference as FireScorpionVisualReference).TailBomb.transform.position, Vector3.zero, 0, "CombatSpecific").gameObject;
        var tb = m_TailBombObject.GetComponent<TailBomb>();
        tb.Shoot(mTarget.transform.position, m_TailBombDamage, this, mData);
    
    }
    protected void OnUpdateThrowBomb()
    {
        LookAtTarget();
    }
        #endregion
    #region beam
    protected void OnEnterPrepareBeam()
    {
        mAnimator.SetTrigger("BeamAttack");
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_01_SFX", transform, 1, 0, 0);
        Vector3 lEye = (VisualReference as FireScorpionVisualReference).Eye.transform.position;
        MonoSingleton<FXManager>.Instance.PlayFX(mData.m_FireBeamCharge, lEye, transform.forward, 2, "CombatSpecific");
    }

    void OnBeamFired()
    {
        // Both timers restart for each beam. A zero DoT cooldown makes the first damage tick land
        // on the first launch update.
        m_CurrentBeamTimer  = 0;
        m_BeamDoTCooldown   = 0;

        Vector3 lEye = (VisualReference as FireScorpionVisualReference).Eye.transform.position;
        m_BeamGameObject = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_FireBeam, lEye, transform.forward, 0, "CombatSpecific").gameObject;
        ChangeState(FIRE_SCORPION_STATE.LAUNCH_BEAM);
    }

    protected void OnUpdateLaunchBeam()
    {
        // Turns the visual parent toward the target by a Slerp fraction of deltaTime times
        // m_BeamAngularSpeed, e.g. 0.016 × 2.5 = 0.04 of the remaining angle per frame.
        RotateTowardsTarget();

        Transform eye                       = (VisualReference as FireScorpionVisualReference).Eye.transform;
        m_BeamGameObject.transform.position = eye.position;
        // The beam follows the eye position, but its direction is flattened to the horizontal
        // plane.
        m_BeamGameObject.transform.forward  = new Vector3(eye.forward.x, 0, eye.forward.z);
        m_BeamDoTCooldown                   -= Time.deltaTime;

        if (m_BeamDoTCooldown <= 0)
        {
            ApplyBeamDamages();
        }
        m_CurrentBeamTimer += Time.deltaTime;
        if (m_CurrentBeamTimer > BEAM_DURATION)
        {
            mAnimator.SetTrigger("StopBeamAttack");
            ChangeState(FIRE_SCORPION_STATE.RECOVER_FROM_BEAM);
            // Reset after the switch so recovery counts its three seconds from zero.
            m_CurrentBeamTimer = 0;  
        }
    }

    protected void OnExitLaunchBeam()
    {
        if (m_BeamGameObject && m_BeamGameObject.activeSelf)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_BeamGameObject, "CombatSpecific");
            m_BeamGameObject = null;
        }
    }

    void ApplyBeamDamages()
    {
        Ray lRay = new Ray(m_BeamGameObject.transform.position, m_BeamGameObject.transform.forward * TAIL_BOMB_RANGE);
        // Casts an unlimited-length ray against layer 15 only (mask 1 << 15) and collects every
        // collider along it, not just the first.
        RaycastHit[] hits = Physics.RaycastAll(lRay, float.PositiveInfinity, 1 << 15);
        Debug.DrawRay(m_BeamGameObject.transform.position, m_BeamGameObject.transform.forward);
        // One HitData of MEDIUM strength is shared by every object hit this tick.
        HitData lData = new HitData(m_BeamDamage, this,  EPowerColor.NONE);
        lData.HitStrength = EHitStrength.MEDIUM;
        for (int i = 0; i < hits.Length; i ++)
        {
            // The interval is re-armed only when something is hit, so an empty sweep tries again
            // next frame. With the default 0.2 s, a target takes at most five hits per second.
            m_BeamDoTCooldown = mData.m_BeamDmgInterval;
            HitableObject lHitableObject = hits[i].collider.GetComponent<HitableObject>();
            if (lHitableObject != null)
            {
                lHitableObject.ReceiveHit(lData);
            }
        }
    }

    void RotateTowardsTarget()
    {
        if (mTarget != null)
        {
            Quaternion lDesiredRotation = Quaternion.LookRotation((mTarget.transform.position - transform.position).normalized);
            VisualReference.m_VisualParent.transform.rotation = Quaternion.Slerp(VisualReference.m_VisualParent.transform.rotation, lDesiredRotation, Time.deltaTime * mData.m_BeamAngularSpeed);            
        }
    }

    protected void OnUpdateRecoverFromBeam()
    {
        m_CurrentBeamTimer += Time.deltaTime;
        if (m_CurrentBeamTimer > BEAM_RECOVERY_DURATION)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
    }
    #endregion

  
    bool BombCanBeLaunched()
	{
		// Requires mTarget to be set, and both callers check it first. The range test is strict,
		// so exactly 10 units does not qualify.
		if(m_TailBombCountdown > 0)
		{
			return false;
		}

		var lDistance = Vector3.Distance(transform.position, mTarget.transform.position);
		
		return lDistance < TAIL_BOMB_RANGE;
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        EnemyProgressionTable lTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression lStuff = lTable[Level];

        // Per-level damage values looked up by key in the progression table at the current Level.
        m_TailBombDamage    = lStuff["Tail_Bomb"];
        m_BeamDamage        = lStuff["Fire_Beam"];
    }

    public override void CancelAllAtacks()
    {
    }
}
