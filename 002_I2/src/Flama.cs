/*
 * Runs a multi-phase boss enemy as a state machine on top of EnemyController. After idling it
 * waits for a combat zone, records a ground-level home point, spawns its fire shield and enters
 * phase 0, where it patrols left and right while bobbing on a sine wave. In MOVE a phase timer
 * fires the actions scheduled in the current phase's data (fireballs, reinforcements, fire traps,
 * inferno, laser beams), and each action leaves MOVE and comes back to it; once the phase's
 * fatigue time passes it turns vulnerable for a set duration. Hits that push the HP fraction below
 * the next phase's threshold start a firestorm, and its end advances m_CurrentPhase, which indexes
 * m_FlamaData.m_Phases everywhere.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class Flama : EnemyController
{

	#region ENUM
	/// <summary>
	/// Numbering starts at 9, so MOVE is 10 and LASERBEAM is 17; these values go into the same
	/// state machine that OnAnimEnd drives with ENEMY_STATE.IDLE.
	/// </summary>
	public enum FLAMA_STATE
	{
		WAIT_FOR_COMBATZONE = 9,
		MOVE,
		THROW_FIREBALL,
		CALL_REINFORCEMENT,
		THROW_FIRETRAPS,
		FATIGUED,
		FIRESTORM,
		INFERNO,
		LASERBEAM,
	}

	#endregion

    #region Atacks
    /// <summary>
    /// Portal FX handle set by OnAnimEvent_ShowFireTrapsPortal and returned to the pool by
    /// OnAnimEvent_ThrowFiretraps, so the show event has to come before the throw event.
    /// </summary>
    private PlayingFX m_FXHandler;

	#endregion

	#region Variables
	/// <summary>
	/// Half-width of the patrol: MOVE heads for m_InitialPos.x plus or minus this distance, with
	/// the sign taken from m_CurMovementDir.
	/// </summary>
	public float m_LeftRightMovementDist;
    /// <summary>
    /// Home point set in WaitForCombatZone; its y is the ground height under the boss when the
    /// ground raycast hits.
    /// </summary>
    private Vector3 m_InitialPos;
    private Vector3 m_ZoneCenter;

	/// <summary>
	/// Keeps the FireStorm coroutine's loop going; FireStormEnder clears it.
	/// </summary>
	private bool m_FireStormActive;

    /// <summary>
    /// Value of m_Timer on the previous tick, so UpdateActions can find trigger times crossed
    /// during the last step.
    /// </summary>
    float m_LastTimer;
    /// <summary>
    /// Seconds spent in MOVE in the current cycle; FATIGUED reuses it for its own duration, and
    /// ResetTimer zeroes it before MOVE resumes.
    /// </summary>
    float m_Timer;
    /// <summary>
    /// 0 until the combat zone is found, then 1 or -1; OnSidePosReached flips the sign.
    /// </summary>
    int m_CurMovementDir = 0;

    protected FlamaData m_FlamaData;
    protected FlamaVisualReference m_VisualReference;

    private FlamaWarningScreen m_WarningScreen;
    private FlamaChargedAttack m_LaserBeamChargeObject;

    /// <summary>
    /// -1 until the first GotoNextPhase makes it 0.
    /// </summary>
    private int m_CurrentPhase = -1;
    
    /// <summary>
    /// Attack damages for the current Level, filled by InitEnemyStats.
    /// </summary>
    private int m_FireballDamage;
    private int m_FireTrapsDamage;
    private int m_FireShieldDamage; 
    private int m_FirestormDamage;
    private int m_FireBeamDamage;
    private int m_InfernoDamage;

    /// <summary>
    /// Count chosen by UpdateActions and read later by the animation event of the action state it
    /// switched to.
    /// </summary>
    private int m_ActionParam_Ammount;

    /// <summary>
    /// Bob angle in radians, wrapped back to 0 at 2π.
    /// </summary>
    float m_SinProgress;
    /// <summary>
    /// Set once the fatigue time is reached; FATIGUED then waits until the bob finishes its cycle,
    /// so it starts from zero offset.
    /// </summary>
    bool m_FatiguedAfterNextSin;

    /// <summary>
    /// Fire shield FX, shown while invulnerable and pooled on KO.
    /// </summary>
    GameObject m_FireShieldGO;

    /// <summary>
    /// Attached head and trail FX; an empty list is what SetFlyingFireActive treats as none
    /// spawned.
    /// </summary>
    List<GameObject> m_FlyingFire = new List<GameObject>();

    /// <summary>
    /// Scurriers spawned by SpawnReinforcement; Update prunes dead ones so the cap in
    /// SpawnReinforcement counts only live ones.
    /// </summary>
    List<EnemyController> m_Reinforcements;
	#endregion

	#region FRIMA
	/// <summary>
	/// Resets the fight state on every enable, so a reused instance starts again at phase -1 with
	/// no firestorm, pending fatigue or reinforcements.
	/// </summary>
	void OnEnable()
	{
		mUseHurtState = false;

        m_VisualReference = VisualReference as FlamaVisualReference;

        m_SinProgress = 0;
        m_FatiguedAfterNextSin = false;
        m_CurrentPhase = -1;
        m_FireStormActive = false;

        m_Reinforcements = new List<EnemyController>();
	}

    /// <summary>
    /// Flying fire is spawned here, after base setup, because it needs both m_FlamaData and the
    /// visual reference set in OnEnable.
    /// </summary>
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_FlamaData = GetData() as FlamaData;

        SetFlyingFireActive(true);
    }

	public override void OnExitPool()
	{
		base.OnExitPool();
	}

    /// <summary>
    /// Scale is forced back to one each frame, after base Update and the reinforcement pruning.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        ManageEnemyList();

        transform.localScale = Vector3.one;
    }
	#endregion

	#region State Machine

	/// <summary>
	/// MOVE updates in FixedUpdate, where Unity's Time.deltaTime gives the fixed step, while
	/// FATIGUED uses Update; the base states are registered last.
	/// </summary>
	protected override void InitStateMachine()
	{
		mStateMachine.AddState(FLAMA_STATE.WAIT_FOR_COMBATZONE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterWaitForCombatZone);

		mStateMachine.AddState(FLAMA_STATE.MOVE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterMove);
		mStateMachine.AddState(FLAMA_STATE.MOVE, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateMove);
		mStateMachine.AddState(FLAMA_STATE.MOVE, StateMachineGame.TypeActionState.OnExit, OnStateExitMove);

		mStateMachine.AddState(FLAMA_STATE.THROW_FIREBALL, StateMachineGame.TypeActionState.OnEnter, OnStateEnterThrowFireball);

		mStateMachine.AddState(FLAMA_STATE.CALL_REINFORCEMENT, StateMachineGame.TypeActionState.OnEnter, OnStateEnterCallReinforcement);

		mStateMachine.AddState(FLAMA_STATE.THROW_FIRETRAPS, StateMachineGame.TypeActionState.OnEnter, OnStateEnterThrowFiretraps);

		mStateMachine.AddState(FLAMA_STATE.FATIGUED, StateMachineGame.TypeActionState.OnEnter, OnStateEnterFatigued);
        mStateMachine.AddState(FLAMA_STATE.FATIGUED, StateMachineGame.TypeActionState.Update, OnStateUpdateFatigued);
        mStateMachine.AddState(FLAMA_STATE.FATIGUED, StateMachineGame.TypeActionState.OnExit, OnStateExitFatigued);

		mStateMachine.AddState(FLAMA_STATE.FIRESTORM, StateMachineGame.TypeActionState.OnEnter, OnStateFireStorm);

		mStateMachine.AddState(FLAMA_STATE.INFERNO, StateMachineGame.TypeActionState.OnEnter, OnStateInferno);

        mStateMachine.AddState(FLAMA_STATE.LASERBEAM, StateMachineGame.TypeActionState.OnEnter, OnStateLaserBeam);

		base.InitStateMachine();
	}

	/// <summary>
	/// Damages are looked up by key in the row of the progression table for the current Level; the
	/// Meteor entry feeds the firestorm balls.
	/// </summary>
	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();

        EnemyProgressionTable enemyProgressionTable = GetEnemyData().ProgressionTable;
        EnemyLevelProgression levelProgression = enemyProgressionTable[Level];

        m_FireballDamage = levelProgression["Fireball"];
        m_FireTrapsDamage = levelProgression["Fire_Traps"];
        m_FireShieldDamage = levelProgression["Fire_Shield"];
        m_FirestormDamage = levelProgression["Meteor"];
        m_FireBeamDamage = levelProgression["Fire_Beams"];
        m_InfernoDamage = levelProgression["Inferno"];
	}
	#endregion

    #region Phases/Timer
    /// <summary>
    /// Called once from WaitForCombatZone to enter phase 0, then at the end of each firestorm;
    /// resetting the timer makes the new phase's trigger times count from zero.
    /// </summary>
    void GotoNextPhase()
    {
        m_CurrentPhase++;

        ResetTimer();

        Debug.Log("Starting phase " + m_CurrentPhase);

        ChangeState(FLAMA_STATE.MOVE);
    }

    void ResetTimer()
    {
        m_LastTimer = 0;
        m_Timer = 0;
    }
    #endregion

    #region Damages
    /// <summary>
    /// KO pools the fire shield and hands the rest of the death to the FlamaDeathProcess coroutine.
    /// </summary>
    protected override void OnEnterKO()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(m_FireShieldGO, "CombatSpecific");

        StartCoroutine(FlamaDeathProcess());
    }
    
    /// <summary>
    /// After base damage, the HP fraction is compared with the m_MaxHP threshold of the next phase.
    /// Example: MaxHP 1000 and mHP 640 give 0.64, so in phase 0 with m_Phases[1].m_MaxHP at 0.66 a
    /// firestorm starts. No thresholds are checked from phase 2 on.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);

        float hpPercent = (float)mHP / (float)MaxHP;
        Debug.Log("Health : " + hpPercent);

        switch (m_CurrentPhase)
        {
            case 0:
                if (hpPercent < m_FlamaData.m_Phases[1].m_MaxHP)
                {
                    ChangeState(FLAMA_STATE.FIRESTORM);
                }
                break;
            case 1:
                if (hpPercent < m_FlamaData.m_Phases[2].m_MaxHP)
                {
                    ChangeState(FLAMA_STATE.FIRESTORM);
                }
                break;
        }
    }
    #endregion

    #region WAIT_FOR_COMBATZONE
    void OnStateEnterWaitForCombatZone()
    {
        // The zone is polled in a coroutine because it may not exist yet when the boss enters this
        // state.
        StartCoroutine(WaitForCombatZone());
    }
    
    IEnumerator WaitForCombatZone()
    {
        CombatZone zone = null;
        // Polls the spawn manager once per frame until it reports a combat zone.
        while (zone == null)
        {
            zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
            yield return null;
        }

        m_ZoneCenter = zone.m_Center.transform.position;

		m_InitialPos = transform.position;
		// Falls back to the zone centre's height; the downward ray below starts 1 unit above the
		// boss and overrides it with the ground point if it hits.
		m_InitialPos.y = m_ZoneCenter.y;
        RaycastHit hitInfo;
        if (Physics.Raycast(transform.position + Vector3.up, -Vector3.up, out hitInfo, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            m_InitialPos.y = hitInfo.point.y;
        }

        gameObject.transform.rotation = new Quaternion(0f,0f,0f,0f);

        // The first patrol leg heads toward +x.
        m_CurMovementDir = 1;

        // The shield must exist before GotoNextPhase, because entering MOVE calls
        // SetVulnerable(false), which activates it.
        m_FireShieldGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireShield, m_VisualReference.HitFXParent.transform.position, Vector3.zero, 0f, "CombatSpecific").gameObject;
        m_FireShieldGO.transform.parent = m_VisualReference.HitFXParent.transform;

        GotoNextPhase();
    }
    #endregion

    #region MOVE
    /// <summary>
    /// Each entry makes the boss invulnerable and subscribes the side handler; OnStateExitMove
    /// unsubscribes it, so repeated returns from actions don't stack handlers.
    /// </summary>
    void OnStateEnterMove()
    {
        SetVulnerable(false);

        OnDestinationReached += OnSidePosReached;

        mAnimator.SetInteger("MoveDir", m_CurMovementDir);

        SetFlyingFireActive(true);
    }

    /// <summary>
    /// Flips the target side each time the base reports the destination reached, making the boss
    /// pace between both ends.
    /// </summary>
    void OnSidePosReached()
    {
        m_CurMovementDir *= -1;
    }

    /// <summary>
    /// Each tick moves toward the current side, advances the timers and bob, and then either flags
    /// fatigue or fires scheduled actions.
    /// </summary>
    void OnStateUpdateMove()
    {
        // Target point example: home x 10, distance 4 and direction -1 give x 6 at home y and z.
        MoveTowards(new Vector3(m_InitialPos.x + m_LeftRightMovementDist * m_CurMovementDir, m_InitialPos.y, m_InitialPos.z), false, false);

        m_LastTimer = m_Timer;
        m_Timer += Time.deltaTime;

        m_SinProgress += m_FlamaData.m_FlyingSinSpeed*Time.deltaTime;
        if (m_SinProgress >= Mathf.PI * 2)
        {
            m_SinProgress = 0;

            // With fatigue pending, the visual offset is zeroed before entering FATIGUED, and the
            // return skips the bob and actions for this tick.
            if (m_FatiguedAfterNextSin)
            {
                m_VisualReference.m_FlamaRef.localPosition = new Vector3(0, 0, 0);
                ChangeState(FLAMA_STATE.FATIGUED);
                m_FatiguedAfterNextSin = false;
                return;
            }
        }
        float flyingHeightSin = Mathf.Sin(m_SinProgress);
        m_VisualReference.m_FlamaRef.localPosition = new Vector3(0, flyingHeightSin * m_FlamaData.m_FlyingSinAmplitude, 0);

        // Once fatigue is pending no more actions fire, so the rest of the cycle is bobbing and
        // patrolling only.
        if (!m_FatiguedAfterNextSin)
        {
            if (m_Timer >= m_FlamaData.m_Phases[m_CurrentPhase].m_FatiguedTriggerTime)
            {
                m_FatiguedAfterNextSin = true;
            }
            else
            {
                UpdateActions();
            }
        }
    }

    /// <summary>
    /// An action fires when its trigger time lies strictly between the previous and current timer
    /// values. Example: trigger 2.99 fires on the step from 2.98 to 3.00. Since m_LastTimer starts
    /// at 0, a trigger of 0 or less never fires. Because the timer resets after fatigue, the whole
    /// schedule replays each cycle.
    /// </summary>
    void UpdateActions()
    {
        for (int i = 0; i < m_FlamaData.m_Phases[m_CurrentPhase].m_FireBallActions.Count; i++)
        {
            float triggerTime = m_FlamaData.m_Phases[m_CurrentPhase].m_FireBallActions[i].m_TriggerTime;

            if (triggerTime > m_LastTimer && triggerTime < m_Timer)
            {
                m_ActionParam_Ammount = m_FlamaData.m_Phases[m_CurrentPhase].m_FireBallActions[i].m_Ammount;
                ChangeState(FLAMA_STATE.THROW_FIREBALL);
            }
        }

        for (int i = 0; i < m_FlamaData.m_Phases[m_CurrentPhase].m_ReinforcementAction.Count; i++)
        {
            float triggerTime = m_FlamaData.m_Phases[m_CurrentPhase].m_ReinforcementAction[i].m_TriggerTime;

            if (triggerTime > m_LastTimer && triggerTime < m_Timer)
            {
                // Integer Random.Range excludes its max, so SpawnMin 2 and SpawnMax 4 give 2 or 3.
                m_ActionParam_Ammount = UnityEngine.Random.Range(m_FlamaData.m_Phases[m_CurrentPhase].m_ReinforcementAction[i].m_SpawnMin, m_FlamaData.m_Phases[m_CurrentPhase].m_ReinforcementAction[i].m_SpawnMax);
                ChangeState(FLAMA_STATE.CALL_REINFORCEMENT);
            }
        }

        for (int i = 0; i < m_FlamaData.m_Phases[m_CurrentPhase].m_FireTrapsAction.Count; i++)
        {
            float triggerTime = m_FlamaData.m_Phases[m_CurrentPhase].m_FireTrapsAction[i].m_TriggerTime;

            if (triggerTime > m_LastTimer && triggerTime < m_Timer)
            {
                m_ActionParam_Ammount = UnityEngine.Random.Range(m_FlamaData.m_Phases[m_CurrentPhase].m_FireTrapsAction[i].m_SpawnMin, m_FlamaData.m_Phases[m_CurrentPhase].m_FireTrapsAction[i].m_SpawnMax);
                ChangeState(FLAMA_STATE.THROW_FIRETRAPS);
                // The fire traps sound plays at scheduling time, not at the throw event.
                FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_ThrowFireTraps_SFX", transform, 1.0f, 0f, 0f); 
            }
        }

        for (int i = 0; i < m_FlamaData.m_Phases[m_CurrentPhase].m_InfernoAction.Count; i++)
        {
            float triggerTime = m_FlamaData.m_Phases[m_CurrentPhase].m_InfernoAction[i].m_TriggerTime;

            if (triggerTime > m_LastTimer && triggerTime < m_Timer)
            {
                ChangeState(FLAMA_STATE.INFERNO);
            }
        }

        for (int i = 0; i < m_FlamaData.m_Phases[m_CurrentPhase].m_LaserBeamAction.Count; i++)
        {
            float triggerTime = m_FlamaData.m_Phases[m_CurrentPhase].m_LaserBeamAction[i].m_TriggerTime;

            if (triggerTime > m_LastTimer && triggerTime < m_Timer)
            {
                ChangeState(FLAMA_STATE.LASERBEAM);
            }
        }
    }

    void OnStateExitMove()
    {
        OnDestinationReached -= OnSidePosReached;
    }
    #endregion

    #region THROW_FIREBALL
    void OnStateEnterThrowFireball()
    {
        OnExitMoving();

        mAnimator.SetTrigger("FireballAction");
    }
    
    /// <summary>
    /// Runs from the fireball animation, aiming at the target's current position from the launch
    /// point.
    /// </summary>
    void OnAnimEvent_ThrowFireball()
    {
        Vector3 shootDir = (mTarget.transform.position - m_VisualReference.m_ProjectileLauchPosition.position).normalized;

        // An odd count adds a centre shot, and a count above 1 adds a pair rotated by plus or
        // minus the fireball angle around the up axis: 1 gives one ball, 2 gives the pair, 3 gives
        // three, and any higher count still gives at most three.
        if (m_ActionParam_Ammount % 2 != 0)
        {
            ThrowFireball(m_VisualReference.m_ProjectileLauchPosition.position, shootDir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);
        }

        if (m_ActionParam_Ammount > 1)
        {
            ThrowFireball(m_VisualReference.m_ProjectileLauchPosition.position, Quaternion.AngleAxis(-m_FlamaData.m_FireballAngle, Vector3.up) * shootDir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);

            ThrowFireball(m_VisualReference.m_ProjectileLauchPosition.position, Quaternion.AngleAxis(m_FlamaData.m_FireballAngle, Vector3.up) * shootDir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);
        }

        FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_ThrowFireBall_SFX", transform, 1.0f, 0f, 0f); 
    }
    #endregion

    #region CALL_REINFORCEMENT
    void OnStateEnterCallReinforcement()
    {
        OnExitMoving();

        mAnimator.SetTrigger("ReinforcementAction");

        FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_CallReinforcement_SFX", transform, 1.0f, 0f, 0f); 
    }

    void OnAnimEvent_CallReinforcement()
    {
        SpawnReinforcement(m_ActionParam_Ammount);
    }

    /// <summary>
    /// Nothing spawns once the list holds the maximum, and a larger request is clamped. Example:
    /// max 5, 3 alive and 4 asked spawn 2.
    /// </summary>
    void SpawnReinforcement(int aAmmount)
    {
        int spawnAmmount = aAmmount;
        if (m_Reinforcements.Count > m_FlamaData.m_ReinforcementMaxAmount - 1)
        {
            return;
        }
        if (spawnAmmount + m_Reinforcements.Count > m_FlamaData.m_ReinforcementMaxAmount)
        {
            spawnAmmount = m_FlamaData.m_ReinforcementMaxAmount - m_Reinforcements.Count;
        }

        Vector3 newSpawnPos = new Vector3();

        float rightCameraLimitDist;
        RaycastHit hit;
        Ray ray;
        
        // The ray starts one unit above the zone centre and points toward the target's side, so
        // reinforcements come in from that side.
        if (mTarget.transform.position.x < m_ZoneCenter.x)
        {
            ray = new Ray(m_ZoneCenter + Vector3.up, -Vector3.right);
        }
        else
        {
            ray = new Ray(m_ZoneCenter + Vector3.up, Vector3.right);
        }
        
        Physics.Raycast(ray, out hit, 30, (int)LayerMaskConstants.ARENA_LIMIT);
        // Distance from the centre to the arena limit, negative on the left side; 90% of it is
        // applied from the home x, placing the spawns just inside the limit.
        rightCameraLimitDist = hit.point.x - m_ZoneCenter.x;
        newSpawnPos.x = m_InitialPos.x + rightCameraLimitDist * 0.9f;
        
        for(int i = 0; i < spawnAmmount; ++i)
        {
            // All spawns share one x and sit 0.1 above the home height; only z is randomised
            // within the data's range.
            newSpawnPos.y = m_InitialPos.y + 0.1f;
            newSpawnPos.z = m_InitialPos.z + UnityEngine.Random.Range(m_FlamaData.m_ReinforcementSpawnMinZ, m_FlamaData.m_ReinforcementSpawnMaxZ);

            m_Reinforcements.Add(MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.DYNAMITE_SCURRIER, newSpawnPos, null, false, false, true));
        }
    }

    void ManageEnemyList()
    {
        // Called every Update, so it returns early when there is nothing to check.
        if (m_Reinforcements == null || m_Reinforcements.Count == 0)
        {
            return;
        }

        //For each enemy spawn, check if dead
        for (int i = 0; i < m_Reinforcements.Count; ++i)
        {
            if (m_Reinforcements[i].IsDead())
            {
                m_Reinforcements.RemoveAt(i);      
            }
        }
    }
    #endregion

    #region THROW_FIRETRAPS
    void OnStateEnterThrowFiretraps()
    {
        OnExitMoving();

        mAnimator.SetTrigger("FiretrapsAction");

        // The portal stays open for m_FireTrapsPortalDuration before the launch trigger fires.
        StartCoroutine(WaitFireTrapPortal());
    }

    IEnumerator WaitFireTrapPortal()
    {
        yield return new WaitForSeconds(m_FlamaData.m_FireTrapsPortalDuration);

        mAnimator.SetTrigger("FiretrapsLaunch");
    }

    void OnAnimEvent_ShowFireTrapsPortal()
    {
        m_FXHandler = FXManager.Instance.PlayFX(m_FlamaData.m_FireTrapPortalRData, m_VisualReference.m_FireTrapPortalLauchPosition.position, Vector3.forward, 0f, "CombatSpecific");
    }

    void OnAnimEvent_ThrowFiretraps()
    {
        ThrowFireTraps(m_ActionParam_Ammount);
        m_FXHandler.AddToPool();
    }

    /// <summary>
    /// Landing points centre on the target's x and z at y 0, each offset at random within the X and
    /// Z spans; every trap starts from the portal position and gets the trap and fire column FX to
    /// use later.
    /// </summary>
    void ThrowFireTraps(int aAmmount)
    {
        Vector3 launchPos = new Vector3(mTarget.transform.position.x, 0, mTarget.transform.position.z);
        for (int i = 0; i < aAmmount; i++)
        {
            FlamaFiretrap fireball = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireTrapFireballRData, m_VisualReference.m_FireTrapPortalLauchPosition.position, Vector3.forward, 0f, "CombatSpecific").gameObject.GetComponent<FlamaFiretrap>();
            fireball.Init(this, m_FireTrapsDamage, m_FlamaData.m_FireTrapsAutoExplodeDelay, m_FlamaData.m_FireTrapTrapRData, m_FlamaData.m_FireColumnRData);

            Vector3 randomOffset = launchPos;
            randomOffset.x += UnityEngine.Random.Range(-m_FlamaData.m_FireTrapsLandingXSpan, m_FlamaData.m_FireTrapsLandingXSpan);
            randomOffset.z += UnityEngine.Random.Range(-m_FlamaData.m_FireTrapsLandingZSpan, m_FlamaData.m_FireTrapsLandingZSpan);


            fireball.Shoot(randomOffset, m_VisualReference.m_FireTrapPortalLauchPosition.position);
        }
    }
    #endregion

    #region FATIGUED
    /// <summary>
    /// Fatigue removes the flying fire, stops movement and drops the shield, leaving the boss
    /// hittable on the ENEMY layer; m_Timer is zeroed to time the fatigue.
    /// </summary>
    void OnStateEnterFatigued()
    {
        SetFlyingFireActive(false);

        OnExitMoving();

        SetVulnerable(true);
        
        mAnimator.SetTrigger("Fatigued");

        FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_Fatigued_SFX", transform, 1.0f, 0f, 0f); 

        m_Timer = 0;
    }

    /// <summary>
    /// After the phase's fatigue duration the timer resets, so MOVE restarts the action schedule
    /// from zero.
    /// </summary>
    void OnStateUpdateFatigued()
    {
        m_Timer += Time.deltaTime;
        if (m_Timer >= m_FlamaData.m_Phases[m_CurrentPhase].m_FatiguedDuration)
        {
            mAnimator.SetTrigger("GoIdle");
            ResetTimer();
            ChangeState(FLAMA_STATE.MOVE);
        }
    }

    void OnStateExitFatigued()
    {
    }
	#endregion

    #region FIRESTORM
	/// <summary>
	/// The firestorm uses two coroutines: one spawns the shield and drops balls, the other ends the
	/// storm after the phase duration.
	/// </summary>
	void OnStateFireStorm()
	{
        SetVulnerable(false);

		m_FireStormActive = true;

        StartCoroutine(FireStormEnder());
		StartCoroutine(FireStorm());

		mAnimator.SetTrigger("FireStorm");

        FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireStorm_SFX", transform, 1.0f, 0f, 0f); 
	}

	/// <summary>
	/// The duration comes from the phase the storm started in; GotoNextPhase then increments the
	/// phase and re-enters MOVE.
	/// </summary>
	IEnumerator FireStormEnder()
	{
		yield return new WaitForSeconds(m_FlamaData.m_Phases[m_CurrentPhase].m_FireStormDuration);
		m_FireStormActive = false;

		mAnimator.SetTrigger("FireStormOut");

        GotoNextPhase();
	}

	/// <summary>
	/// A shield hurting with fire shield damage is spawned for the storm and killed once the loop
	/// ends.
	/// </summary>
	IEnumerator FireStorm()
	{
		GameObject shieldGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_ShieldRData, m_VisualReference.m_ShieldPosition.position, Vector3.forward, 0f, "CombatSpecific").gameObject;
		FlamaShield shield = shieldGO.GetComponent<FlamaShield>();
		shield.Init(this, m_FireShieldDamage);
	
		while(m_FireStormActive)
		{
			// Each ball starts above the zone centre by m_FireStormBallInitialY, offset at random
			// within the X and Z spans, and is thrown straight down.
			Vector3 startingPos = new Vector3(m_ZoneCenter.x, m_ZoneCenter.y + m_FlamaData.m_FireStormBallInitialY, m_ZoneCenter.z) + new Vector3(UnityEngine.Random.Range(-m_FlamaData.m_FireStormBallXSpan, m_FlamaData.m_FireStormBallXSpan), 0f, UnityEngine.Random.Range(-m_FlamaData.m_FireStormBallZSpan, m_FlamaData.m_FireStormBallZSpan));
			
			ThrowFireball(startingPos, new Vector3(0, -1, 0), m_FirestormDamage, m_FlamaData.m_FireStormBallAOERadius);
		
			// The flag is checked only after each wait, so the loop ends up to one interval after
			// FireStormEnder clears it.
			yield return new WaitForSeconds(m_FlamaData.m_Phases[m_CurrentPhase].m_FireStormBallInterval);
		}

		shield.Kill();
	}
	#endregion

	#region INFERNO
	/// <summary>
	/// The trigger picks the animation for the side of the arena the target is on.
	/// </summary>
	void OnStateInferno()
	{
        OnExitMoving();

		if (mTarget.transform.position.x < m_ZoneCenter.x)
		{
			mAnimator.SetTrigger("InfernoLeft");
		}
		else
		{
			mAnimator.SetTrigger("InfernoRight");
		}

		FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_Inferno_SFX", transform, 1.0f, 0f, 0f); 
	}

	void OnAnimEvent_LaunchInferno()
	{
		StartCoroutine(LaunchInferno());
	}

	/// <summary>
	/// The wave starts on the target's side of the zone, offset from the centre, and travels toward
	/// the other side. Example: target left of centre gives launch x = centre − offset, direction 1
	/// and rotation factor -1. The warning is shown, held for m_InfernoWarningDelay and hidden
	/// before the wave spawns, and MOVE resumes only once the wave reports inactive.
	/// </summary>
	IEnumerator LaunchInferno()
	{
		Vector3 infernoLaunchPosition = m_ZoneCenter;

		infernoLaunchPosition.z += m_FlamaData.m_InfernoLaunchZOffsetFromCenter;

		int infernoDir;
		float rotationFactor;
		if (mTarget.transform.position.x < m_ZoneCenter.x)
		{
			infernoDir = 1;
			rotationFactor = -1;
			infernoLaunchPosition.x -= m_FlamaData.m_InfernoLaunchXOffsetFromCenter;
			yield return StartCoroutine(ShowInfernoWarning(false, true));
		}
		else
		{
			infernoDir = -1;
			rotationFactor = 1;
			infernoLaunchPosition.x += m_FlamaData.m_InfernoLaunchXOffsetFromCenter;
			yield return StartCoroutine(ShowInfernoWarning(true, false));
		}

		yield return new WaitForSeconds(m_FlamaData.m_InfernoWarningDelay);

		HideInfernoWarning();

		AudioManager.Instance.PlaySound("Flama_InfernoWave_SFX", infernoLaunchPosition, null, 1.0f, 0f, 0f); 

		GameObject projectileGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_InfernoRData, infernoLaunchPosition, Vector3.forward * rotationFactor, 0f, "CombatSpecific").gameObject;
		FlamaInferno inferno = projectileGO.GetComponent<FlamaInferno>();
		inferno.Init(this, m_InfernoDamage, m_FlamaData.m_InfernoSpeed, infernoDir, m_FlamaData.m_InfernoMaxDist);

		while (inferno.InfernoActive)
		{
			yield return null;
		}

		ChangeState(FLAMA_STATE.MOVE);
	}

	/// <summary>
	/// The warning screen loads asynchronously; this coroutine waits for it and keeps it in
	/// m_WarningScreen so HideInfernoWarning can close it.
	/// </summary>
	IEnumerator ShowInfernoWarning(bool aShowLeftWarning, bool aShowRightWarning)
	{
		Coroutine<UIScreen> screenLoadCoroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.FlamaWarningScreen].m_Screen, EScreenMap.Value[EScreen.FlamaWarningScreen].m_Layer);
		yield return screenLoadCoroutine.coroutine;

		m_WarningScreen = screenLoadCoroutine.Value as FlamaWarningScreen;

		m_WarningScreen.Init(aShowLeftWarning, aShowRightWarning);
	}

	void HideInfernoWarning()
	{
		ScreenManager.Instance.HideScreen(m_WarningScreen);
	}
	#endregion

	#region LASERBEAM
	/// <summary>
	/// Charge and beams run as two coroutines at the same time, each with its own delay from the
	/// data.
	/// </summary>
	void OnStateLaserBeam()
	{
        OnExitMoving();

		StartCoroutine(LaserBeamChargeAttack());
		StartCoroutine(LaserBeamAttack());

		FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_LaserBeam_SFX", transform, 1.0f, 0f, 0f); 
	}

	IEnumerator LaserBeamChargeAttack()
	{
		mAnimator.SetTrigger("LaserBeam");

		yield return new WaitForSeconds(m_FlamaData.m_LaserBeamChargedAttackThrowDelay);

		Vector3 shootDir = (mTarget.transform.position - m_VisualReference.m_LaserBeamChargeLauchPosition.position).normalized;
		// The charged shot uses the regular fireball damage and radius, aimed at the target from
		// the charge launch point.
		ThrowFireball(m_VisualReference.m_LaserBeamChargeLauchPosition.position, shootDir, m_FireballDamage, m_FlamaData.m_FireballAOERadius);

		FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound("Flama_LaserBeamBallLaunch_SFX", transform, 1.0f, 0f, 0f); 
		
		mAnimator.SetTrigger("LaserBeamOut");
	}

	IEnumerator LaserBeamAttack()
	{
		yield return new WaitForSeconds(m_FlamaData.m_LaserBeamLaserDelay);

		// All beams for the attack spawn in the same frame after the laser delay.
		for (int i = 0; i < m_FlamaData.m_LaserBeamNBLaser; i++)
		{
			CreateLaserBeam();
		}
	}      

	void CreateLaserBeam()
	{
		// Each beam stands at a random point within the X and Z spans around the zone centre at
		// centre height, gets a random yaw, and uses the charge launch point as its origin.
		Vector3 createPos = new Vector3(m_ZoneCenter.x, m_ZoneCenter.y, m_ZoneCenter.z) + new Vector3(UnityEngine.Random.Range(-m_FlamaData.m_LaserBeamXSpan, m_FlamaData.m_LaserBeamXSpan), 0f, UnityEngine.Random.Range(-m_FlamaData.m_LaserBeamZSpan, m_FlamaData.m_LaserBeamZSpan));
	
		GameObject laserbeamGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_LaserbeamRData, createPos, Vector3.forward, m_FlamaData.m_LaserBeamFireDuration, "CombatSpecific").gameObject;
		laserbeamGO.transform.Rotate(Vector3.up, UnityEngine.Random.value*365);
		FlamaLaserBeam laserbeam = laserbeamGO.GetComponent<FlamaLaserBeam>();
		laserbeam.Init(this, m_FireBeamDamage, m_VisualReference.m_LaserBeamChargeLauchPosition.position, m_FlamaData.m_LaserBeamSpeed, m_FlamaData.m_LaserBeamFireHitDelay);
	}
	#endregion

	#region Common Methods
	/// <summary>
	/// Shared by aimed fireballs, the charged shot and firestorm balls: the pooled FX is set up
	/// with damage, radius and impact FX, then shot at the data's fireball speed.
	/// </summary>
	void ThrowFireball(Vector3 aLaunchPosition, Vector3 aDirection, int aAOEMaxDamage, float aAOERadius)
	{
		GameObject fireballGO = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FireballRData, aLaunchPosition, Vector3.forward, 0f, "CombatSpecific").gameObject;
		FlamaFireball fireball = fireballGO.GetComponent<FlamaFireball>();
		fireball.Init(aAOEMaxDamage, aAOERadius, this, m_FlamaData.m_FireballImpactRData, m_FlamaData);
		fireball.Shoot(aDirection, m_FlamaData.m_FireballSpeed);
	}
	#endregion

    #region Flama's death
    /// <summary>
    /// Plays four spark bursts 0.3 s apart at random points near the body, then waits 2.5 s, so the
    /// death sound comes about 3.7 s after KO, followed by the burn FX.
    /// </summary>
    IEnumerator FlamaDeathProcess()
    {
        mAnimator.speed = 1.0f;
   
        mAnimator.SetTrigger("KO");
        RemoveStun();
        DisablePhysics();
        EndAllStatusEffect();

        for (int i = 0; i < 4; ++i)
        {
            Vector3 spawnPos = m_VisualReference.m_FlamaRef.position;
            spawnPos += new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0f, 2f), UnityEngine.Random.Range(-0.5f, 0.5f));
            FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathSparksRData, spawnPos, Vector3.forward, 1f, "CombatSpecific");
            
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForSeconds(2.5f);

        FrimaEngine.MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform, 1.0f, 0f, 0f);

        StartCoroutine(PlayDeathBurnFX(false));
    }

    /// <summary>
    /// The trail is added to m_FlyingFire so that the explosion event pools it along with any other
    /// flying fire.
    /// </summary>
    void OnAnimEvent_DeathRocket()
    {
        //activate trails
        GameObject flyingFireGO = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FlyingFireTrailRData, m_VisualReference.m_FlyingFireTrailPosition.position, Vector3.forward, 0f, "CombatSpecific").gameObject;
        flyingFireGO.transform.parent = m_VisualReference.m_FlyingFireTrailPosition;
        m_FlyingFire.Add(flyingFireGO);

        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathRocketRData, m_VisualReference.m_FlamaRef.position, Vector3.forward, 3f, "CombatSpecific");
    }

    void OnAnimEvent_Explosion()
    {
        SetFlyingFireActive(false);

        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathExplosionRData, m_VisualReference.m_FlamaRef.position, Vector3.forward, 3f, "CombatSpecific");
    }

    void OnAnimEvent_DeathSmoke()
    {
        FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_DeathSmokeRData, m_VisualReference.m_FlamaRef.position, Vector3.forward, 5f, "CombatSpecific");
    }
    #endregion

    /// <summary>
    /// Entering IDLE sends the boss into WAIT_FOR_COMBATZONE, which is how the fight starts.
    /// </summary>
    protected override void OnEnterIdle()
    {
        ChangeState(FLAMA_STATE.WAIT_FOR_COMBATZONE);
    }

    void OnAnimEnd()
    {
        //for some reason, the current animation being played has finished...

        ChangeState(ENEMY_STATE.IDLE);
    }

    /// <summary>
    /// Animation event that returns a finished action state to MOVE.
    /// </summary>
    void OnAnimEvent_ActionDone()
    {
        ChangeState(FLAMA_STATE.MOVE);
    }

    /// <summary>
    /// Switching the shield and the children's layer together ties the shield's visibility to which
    /// layer hits land on; this needs m_FireShieldGO, which exists only after WaitForCombatZone.
    /// </summary>
    void SetVulnerable(bool aVulnerable)
    {
        if (aVulnerable)
        {
            m_FireShieldGO.SetActive(false);

            gameObject.SetLayerOnChildren(LayerConstants.ENEMY, true);
        }
        else
        {
            m_FireShieldGO.SetActive(true);

            gameObject.SetLayerOnChildren(LayerConstants.CROWD_CONTROLLED_CHARACTER, true);
        }
    }

    /// <summary>
    /// Turning on spawns a head and a trail only when the list is empty, so repeated calls don't
    /// duplicate them; turning off pools every tracked FX and starts a fresh list.
    /// </summary>
    void SetFlyingFireActive(bool aActive)
    {
        if (aActive)
        {
            if (m_FlyingFire.Count <= 0)
            {
                GameObject flyingFireGO = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FlyingFireHeadRData, m_VisualReference.m_FlyingFireHeadPosition.position, Vector3.forward, 0f, "CombatSpecific").gameObject;
                flyingFireGO.transform.parent = m_VisualReference.m_FlyingFireHeadPosition;
                m_FlyingFire.Add(flyingFireGO);

                flyingFireGO = MonoSingleton<FXManager>.Instance.PlayFX(m_FlamaData.m_FlyingFireTrailRData, m_VisualReference.m_FlyingFireTrailPosition.position, Vector3.forward, 0f, "CombatSpecific").gameObject;
                flyingFireGO.transform.parent = m_VisualReference.m_FlyingFireTrailPosition;
                m_FlyingFire.Add(flyingFireGO);
            }
        }
        else
        {
            for (int i = 0; i < m_FlyingFire.Count; i++)
            {
                FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(m_FlyingFire[i], "CombatSpecific");
            }

            m_FlyingFire = new List<GameObject>();
        }
    }

    public override void CancelAllAtacks()
    {
        //UNUSED
        return;
    }
}
