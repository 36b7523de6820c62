/*
 * Drives a boss enemy that moves through numbered phases, each with its own set of timed attacks.
 * On spawn it builds a 40-point ring of offsets around the target, locks onto the controlled
 * knight, and starts the flying-fire effects and ambience sound. The state machine first waits for
 * a combat zone, then GotoNextPhase loads that phase's actions and enters PHASE_IDLE. In
 * PHASE_IDLE, UpdateActions counts down each action's timer and switches into an attack state;
 * attacks return to PHASE_IDLE through animation events, coroutines or the end of a flee.
 * ReceiveHit compares the health ratio with the next phase's threshold and starts FLAME_WRECK,
 * whose NextPhase animation event advances the phase, while mCanBeHurt is cleared during attacks
 * and set again on PHASE_IDLE entry.
 */
using FrimaEngine;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlamaUltimate : EnemyController
{
    /// <summary>
    /// The first value is fixed at 9 and the rest follow in order, so PHASE_IDLE is 10 and
    /// SLIME_BLAST_ATTACK is 17; inserting or reordering entries shifts these numbers.
    /// </summary>
    public enum FLAMA_ULTIMATE_STATE
    {
        WAIT_FOR_COMBATZONE = 9,
        PHASE_IDLE,
        FIRE_HAMMER,
        ICE_DRAGON,
        HAMMER_BOMB,
        FLAME_WRECK,
        FIRE_CYCLONE,
        SLIME_BLAST,
        SLIME_BLAST_ATTACK,
    }

    /// <summary>
    /// CancelAllAtacks looks up every scene object carrying this tag and deactivates it.
    /// </summary>
    private const string DEPENDENCY_TAG = "FlamaDependency";


    /// <summary>
    /// Passed to MeleeHit by the slime blast attack animation event.
    /// </summary>
    public CollisionSampler m_MeleeHit;

    // Pos
    private Vector3 m_InitialPos;

    /// <summary>
    /// A value of -1 means no phase has started; the first GotoNextPhase raises it to 0. It indexes
    /// m_FlamaData.m_Phases in GetPhaseDamage, GotoNextPhase and ReceiveHit.
    /// </summary>
    private int m_CurrentPhase = -1;

    // Actions
    private List<FlamaUltimateAction> m_CurrentPhaseActions;

    // Data
    protected FlamaUltimateData m_FlamaData;
    protected FlamaUltimateVisualReference m_VisualReference;

    /// <summary>
    /// Read by GetHurt. It is cleared when an attack starts, on FLAME_WRECK entry and on KO, and
    /// set again on entering PHASE_IDLE.
    /// </summary>
    private bool mCanBeHurt = true;

    /// <summary>
    /// Set by UpdateActions; the fire hammer animation event reads it to choose between one line
    /// and three.
    /// </summary>
    private EFLAMA_ULTIMATE_ACTION m_CurAction;

    /// <summary>
    /// Holds the head and trail effects while they are active. An empty list means none exist,
    /// which SetFlyingFireActive checks so it never spawns a second pair.
    /// </summary>
    private List<GameObject> m_FlyingFire = new List<GameObject>();
    /// <summary>
    /// One-shot flags, so each phase threshold starts FLAME_WRECK only once even when several later
    /// hits land below it.
    /// </summary>
    private bool m_Phase1Available = true;
    private bool m_Phase2Available = true;

    // Score power
    private int m_FireHammerDamage;
    /// <summary>
    /// Read from the progression table in InitEnemyStats. Hammer, bomb and cyclone damage go
    /// through GetPhaseDamage when used; the ice dragon and slime blast values are passed on as
    /// they are.
    /// </summary>
    private int m_IceDragonSpikeDamage;
    private int m_IceDragonShatterDamage;
    private int m_HammerBombDamage;
    private int m_FireCycloneDamage;
    private int m_SlimeBlastDamage;

    /// <summary>
    /// Offsets on a flat XZ circle; they are added to the knight's current position each step, so
    /// the circle follows the knight.
    /// </summary>
    private List<Vector3> m_IceDragonCirclePositions;
    /// <summary>
    /// Index into m_IceDragonCirclePositions of the waypoint being steered toward.
    /// </summary>
    private int m_IceDragonCurTargetIndex;

    private IceDragonTrailEffect m_IceDragonTrailEffect;

    /// <summary>
    /// True only during the window after the slime rain; CheckForStuckKnight keeps polling while it
    /// stays true.
    /// </summary>
    private bool m_SlimeBlastCanAttack;
    /// <summary>
    /// Set once the attack animation has been triggered, so the attack update stops chasing and
    /// does not trigger it again.
    /// </summary>
    private bool m_SlimeBlastAttacking;

    protected Vector3 mDir;
    protected bool mAvoidingObstacle;

    // FlameWreck particles
    private GameObject m_FlameWreckHammerGO;
    private GameObject m_FlameWreckSwordGO;

    // Sound
    private AudioSource m_AmbienceSound;

    #region INIT
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        // Runs first so that GetData and VisualReference are available to the lines below.
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_FlamaData = GetData() as FlamaUltimateData;

        m_IceDragonCirclePositions = new List<Vector3>();
        int numPos = 40;
        // With 40 points each step is 2π/40 ≈ 0.157 rad (9°). With the default radius 5, i = 10
        // gives angle π/2 and the offset (0, 0, 5).
        float angleStep =  2.0f * (Mathf.PI / numPos);
        for (int i = 0; i < numPos; ++i)
        {
            float angle = angleStep * i;

            float cos = m_FlamaData.m_IceDragonCircleRadius * Mathf.Cos(angle);
            float sin = m_FlamaData.m_IceDragonCircleRadius * Mathf.Sin(angle);

            Vector3 pos = new Vector3(cos, 0, sin);
            m_IceDragonCirclePositions.Add(pos);
        }

        // Hurt state is turned off for this enemy; damage reactions go through GetHurt and
        // mCanBeHurt instead.
        mUseHurtState = false;

        // The target is taken once here and not changed later in this class.
        mTarget = CombatManager.Instance.GetControlledKnight().GetComponent<HitableObject>();
        m_VisualReference = VisualReference as FlamaUltimateVisualReference;

        // Needs both m_FlamaData and m_VisualReference, so it must come after they are assigned.
        SetFlyingFireActive(true);
        // The handle is kept so OnEnterKO can stop the sound.
        m_AmbienceSound = GameAudioManager.Instance.Play2DSound("Flama_Ambience_SFX", 1f);
    }

    /// <summary>
    /// Scales a base damage by the current phase's factor and rounds it, e.g. 40 × 1.25 = 50. It
    /// needs m_CurrentPhase ≥ 0, so it is only valid after the first GotoNextPhase.
    /// </summary>
    private int GetPhaseDamage(int aInDamage)
    {
        return Mathf.RoundToInt(aInDamage * m_FlamaData.m_Phases[m_CurrentPhase].m_DamageFactor);
    }

    /// <summary>
    /// Registers the handlers for each custom state. FIRE_HAMMER and FIRE_CYCLONE have only
    /// FixedUpdate handlers, and HAMMER_BOMB and FLAME_WRECK have only OnEnter handlers; leaving
    /// those states depends on animation events or coroutines.
    /// </summary>
    protected override void InitStateMachine()
    {
        // WAIT_FOR_COMBATZONE
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.WAIT_FOR_COMBATZONE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterWaitForCombatZone);

        // PHASE_IDLE
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.PHASE_IDLE, StateMachineGame.TypeActionState.OnEnter, OnStateEnterPhaseIdle);
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.PHASE_IDLE, StateMachineGame.TypeActionState.Update, OnStateUpdatePhaseIdle);

        // FIRE_HAMMER
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.FIRE_HAMMER, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateFireHammer);

        // ICE_DRAGON
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.ICE_DRAGON, StateMachineGame.TypeActionState.OnEnter, OnStateEnterIceDragon);
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.ICE_DRAGON, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateIceDragon);

        // HAMMER_BOMB
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.HAMMER_BOMB, StateMachineGame.TypeActionState.OnEnter, OnStateEnterHammerBomb);

        // FLAME_WRECK
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.FLAME_WRECK, StateMachineGame.TypeActionState.OnEnter, OnStateEnterFlameWreck);

        // FIRE_CYCLONE
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.FIRE_CYCLONE, StateMachineGame.TypeActionState.FixedUpdate, OnStateUpdateFireCyclone);

        // SLIME_BLAST
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.SLIME_BLAST, StateMachineGame.TypeActionState.OnEnter, OnStateEnterSlimeBlast);

        // SLIME_BLAST_ATTACK
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.SLIME_BLAST_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnStateEnterSlimeBlastAttack);
        mStateMachine.AddState(FLAMA_ULTIMATE_STATE.SLIME_BLAST_ATTACK, StateMachineGame.TypeActionState.FixedUpdate, OnStateEnterSlimeBlastUpdate);

        // The base states are registered after the custom ones and before the initial ChangeState.
        base.InitStateMachine();

        ChangeState(FLAMA_ULTIMATE_STATE.WAIT_FOR_COMBATZONE);
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        // Damage values are looked up by string key for the enemy's current Level, so the keys
        // below must exist in the table.
        EnemyProgressionTable table = GetEnemyData().ProgressionTable;
        EnemyLevelProgression progression = table[Level];

        m_FireHammerDamage = progression["Fire_Hammer"];
        m_IceDragonSpikeDamage = progression["Ice_Dragon_Spike"];
        m_IceDragonShatterDamage = progression["Ice_Dragon_Shatter"];
        m_HammerBombDamage = progression["Hammer_Bomb"];
        m_FireCycloneDamage = progression["Fire_Cyclone"];
        m_SlimeBlastDamage = progression["Slime_Blast"];
    }
    #endregion

    /// <summary>
    /// When true, spawns the head and trail effects and parents each to its visual anchor, but only
    /// if the list is empty. When false, returns every effect to the pool and starts a fresh list.
    /// </summary>
    private void SetFlyingFireActive(bool aActive)
    {
        if (aActive)
        {

            // Create the Flaming Head
            if (m_FlyingFire.Count <= 0)
            {
                GameObject headFX = FXManager.Instance.PlayFX(m_FlamaData.m_FlyingFireHeadRData, m_VisualReference.m_FlyingFireHeadPosition.position,
                                                                Vector3.forward, 0f, "CombatSpecific", -1f, false).gameObject;
                // Parenting makes the effect follow the anchor as the boss moves.
                headFX.transform.parent = m_VisualReference.m_FlyingFireHeadPosition;

                m_FlyingFire.Add(headFX);

                // Create the tail fire
                GameObject trailFX = FXManager.Instance.PlayFX(m_FlamaData.m_FlyingFireTrailRData, m_VisualReference.m_FlyingFireTrailPosition.position,
                                                                Vector3.forward, 0f, "CombatSpecific", -1f, false).gameObject;
                trailFX.transform.parent = m_VisualReference.m_FlyingFireTrailPosition;

                m_FlyingFire.Add(trailFX);
            }
        }
        else
        {
            for (int i = 0; i < m_FlyingFire.Count; ++i)
                FXManager.Instance.AddToPool(m_FlyingFire[i], "CombatSpecific");

            // A new list makes Count zero, so a later call with true can spawn the effects again.
            m_FlyingFire = new List<GameObject>();
        }
    }

    /// <summary>
    /// Advances the phase, loads that phase's action list and enters PHASE_IDLE.
    /// </summary>
    private void GotoNextPhase()
    {
        m_CurrentPhase++;
        Mathf.Clamp(m_CurrentPhase, 0, 2);

        // Phases 0, 1 and 2 are referenced elsewhere in this class, so m_Phases needs an entry for
        // each phase reached.
        m_CurrentPhaseActions = m_FlamaData.m_Phases[m_CurrentPhase].m_Actions;

        // Init the action timings
        for (int i = 0; i < m_CurrentPhaseActions.Count; ++i)
            m_CurrentPhaseActions[i].m_RemainingTime = m_CurrentPhaseActions[i].m_TriggerInterval;

        Debug.Log("Starting phase " + m_CurrentPhase);
        ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
    }

    /// <summary>
    /// After the base hit handling, computes the health ratio, e.g. 300/1000 = 0.3. In phase 0 it
    /// is compared with m_Phases[1].m_MaxHP; a threshold of 0.66 would start FLAME_WRECK. The phase
    /// number itself changes only later, through the NextPhase animation event.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);

        // Check if we need to change phase
        float hpRate = mHP / (float)MaxHP;
        Debug.Log("Health : " + hpRate);
        // Phase 2 and the -1 phase before the first start have no further threshold to check.
        switch (m_CurrentPhase)
        {
            case 0:
                if (hpRate < m_FlamaData.m_Phases[1].m_MaxHP && m_Phase1Available)
                {
                    ChangeState(FLAMA_ULTIMATE_STATE.FLAME_WRECK);
                    m_Phase1Available = false;
                   
                }
                break;

            case 1:
                if (hpRate < m_FlamaData.m_Phases[2].m_MaxHP && m_Phase2Available)
                {
                    ChangeState(FLAMA_ULTIMATE_STATE.FLAME_WRECK);
                    m_Phase2Available = false;
                }
                break;

            default:
                break;
        }
    }

    public override void GetHurt()
    {
        // Hurt reactions happen only while mCanBeHurt is true.
        if (mCanBeHurt)
            base.GetHurt();
    }

    private bool IsAtSafeDistance()
    {
        KnightController knight = CombatManager.Instance.GetControlledKnight();
        // Strictly greater than m_MinDistToFlee (default 6), so a distance of exactly 6 is not
        // safe.
        return Vector3.Distance(knight.transform.position, transform.position) > m_FlamaData.m_MinDistToFlee;
    }

    protected override void OnEnterKO()
    {
        // The effects are released and damage is blocked before the base KO runs.
        SetFlyingFireActive(false);

        mCanBeHurt = false;
        m_AmbienceSound.Stop();

        base.OnEnterKO();
    }

    protected override void StopFleeing()
    {
        // The end of a flee returns the boss to PHASE_IDLE, where the action timers and flee check
        // run again.
        ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);

    }

    protected override void OnEnterIdle()
    {
        // Re-entering WAIT_FOR_COMBATZONE runs the wait coroutine again, which calls GotoNextPhase
        // when m_CurrentPhase is below 2.
        ChangeState(FLAMA_ULTIMATE_STATE.WAIT_FOR_COMBATZONE);
    }

    #region ANIM EVENTS

    void OnAnimEvent_ActionDone()
    {
        // Called by the animation; the return to PHASE_IDLE also sets mCanBeHurt back to true on
        // entry.
        ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
    }

    #endregion

    /// <summary>
    /// Ticks every action timer by the frame time and picks at most one due action. Actions with an
    /// interval of 0 or less are skipped. When several are due in the same frame, the one with the
    /// longest interval wins (ties go to the later entry because of &gt;=), but every due timer is
    /// reloaded, so the others are lost for that cycle.
    /// </summary>
    private void UpdateActions()
    {
        float remaining;
        float actionTime = -1f;
        EFLAMA_ULTIMATE_ACTION actionToDo = EFLAMA_ULTIMATE_ACTION.NONE;

        for (int i = 0; i < m_CurrentPhaseActions.Count; ++i)
        {
            if (m_CurrentPhaseActions[i].m_TriggerInterval <= 0)
                continue;

            remaining = m_CurrentPhaseActions[i].m_RemainingTime - Time.deltaTime;
            if (remaining <= 0)
            {
                EFLAMA_ULTIMATE_ACTION thisAction;
                // A non-empty random list overrides m_ActionType with a fresh pick each time the
                // action triggers.
                if (m_CurrentPhaseActions[i].m_RandomActionType.Count > 0)
                    thisAction = m_CurrentPhaseActions[i].m_RandomActionType[Random.Range(0, m_CurrentPhaseActions[i].m_RandomActionType.Count)];
                else
                    thisAction = m_CurrentPhaseActions[i].m_ActionType;

                if (m_CurrentPhaseActions[i].m_TriggerInterval >= actionTime)
                {
                    actionToDo = thisAction;
                    actionTime = m_CurrentPhaseActions[i].m_TriggerInterval;
                }

                // Overshoot is carried into the next cycle: interval 5, remaining 0.01, frame 0.02
                // gives -0.01 and a new timer of 4.99.
                m_CurrentPhaseActions[i].m_RemainingTime = m_CurrentPhaseActions[i].m_TriggerInterval - Mathf.Abs(remaining);
            }
            else
            {
                m_CurrentPhaseActions[i].m_RemainingTime = remaining;
            }
        }

        if (actionToDo != EFLAMA_ULTIMATE_ACTION.NONE)
        {
            m_CurAction = actionToDo;
            // Both hammer variants use the same state; FIRE_HAMMER_3 is told apart later through
            // m_CurAction. A value matching no case leaves the state as it is but still clears
            // mCanBeHurt below.
            switch (m_CurAction)
            {
                case EFLAMA_ULTIMATE_ACTION.FIRE_HAMMER_1:
                    ChangeState(FLAMA_ULTIMATE_STATE.FIRE_HAMMER);
                    break;

                case EFLAMA_ULTIMATE_ACTION.FIRE_HAMMER_3:
                    ChangeState(FLAMA_ULTIMATE_STATE.FIRE_HAMMER);
                    break;

                case EFLAMA_ULTIMATE_ACTION.ICE_DRAGON:
                    ChangeState(FLAMA_ULTIMATE_STATE.ICE_DRAGON);
                    break;

                case EFLAMA_ULTIMATE_ACTION.HAMMER_BOMB:
                    ChangeState(FLAMA_ULTIMATE_STATE.HAMMER_BOMB);
                    break;

                case EFLAMA_ULTIMATE_ACTION.FIRE_CYCLONE:
                    ChangeState(FLAMA_ULTIMATE_STATE.FIRE_CYCLONE);
                    break;

                case EFLAMA_ULTIMATE_ACTION.SLIME_BLAST:
                    ChangeState(FLAMA_ULTIMATE_STATE.SLIME_BLAST);
                    break;

            }

            // Disable gettingHurt
            mCanBeHurt = false;
        }

    }

    #region WAIT_FOR_COMBATZONE
    private void OnStateEnterWaitForCombatZone()
    {
        // Polls inside a coroutine because the combat zone may not exist yet when the boss spawns.
        StartCoroutine(WaitForCombatZone());
    }

    IEnumerator WaitForCombatZone()
    {
        CombatZone zone = null;
        // Checks once per frame until EnemySpawnManager reports a zone.
        while (zone == null)
        {
            zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
            yield return null;
        }

        // Limits phase advances from this state to phases 0 through 2.
        if (m_CurrentPhase < 2)
            GotoNextPhase();
    }
    #endregion

    #region PHASE_IDLE
    private void OnStateEnterPhaseIdle()
    {
        // Re-enables damage on every return to idle, including returns after attacks.
        mCanBeHurt = true;
    }
    private void OnStateUpdatePhaseIdle()
    {
        // Always look at knight
        LookAtTarget();

        // UpdateActions may already have requested an attack state; the flee check still runs
        // after it in the same call.
        UpdateActions();

        // Check if flee is needed
        if (!IsAtSafeDistance())
        {
            ChangeState(ENEMY_STATE.FLEE);
            return;
        }
    }
    #endregion

    #region FLEE
    protected override void OnUpdateFlee()
    {
        // Action timers keep running during a flee, so an attack can start partway through
        // fleeing.
        UpdateActions();

        base.OnUpdateFlee();
    }

    protected override void OnFleeDone()
    {
        base.OnFleeDone();

        ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
    }
    #endregion

    #region FIRE_HAMMER
    private void OnStateUpdateFireHammer()
    {

        // Approaches while farther than m_HammerMinDistFromKnight (default 8). Once within range,
        // the trigger is set on every fixed step until an animation event changes state.
        if ((transform.position - mTarget.transform.position).magnitude > m_FlamaData.m_HammerMinDistFromKnight)
        {
            MoveTowards(mTarget.transform.position, false, true);
        }
        else
        {
            // Look At Knight
            LookAtTarget();

            // Attack !
            mAnimator.SetTrigger("FireHammer");
        }
    }

    private void OnAnimEvent_FireHammer()
    {
        LookAtTarget();

		// The direction is taken after LookAtTarget, so the line points at the knight.
		Vector3 hammerForward = VisualReference.m_VisualParent.transform.forward;
        Vector3 hitPos = transform.position;

        // Casts down from one unit above the boss onto the ground layer so the line sits on the
        // floor; if nothing is hit, the boss's own position is used.
        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
            hitPos = hit.point;

        CreateFireHammerLine(hitPos, hammerForward, m_FlamaData.m_HammerLineDist, m_FlamaData.m_HammerLineSpacing);

        // For x3 of the FireHammer
        if (m_CurAction == EFLAMA_ULTIMATE_ACTION.FIRE_HAMMER_3)
        {
            // The triple variant adds two more lines rotated by ±m_HammerLineMultilineAngle
            // (default 30°) around the vertical axis.
            CreateFireHammerLine(hitPos, Quaternion.AngleAxis(-m_FlamaData.m_HammerLineMultilineAngle, Vector3.up) * hammerForward, m_FlamaData.m_HammerLineDist, m_FlamaData.m_HammerLineSpacing);
            CreateFireHammerLine(hitPos, Quaternion.AngleAxis(m_FlamaData.m_HammerLineMultilineAngle, Vector3.up) * hammerForward, m_FlamaData.m_HammerLineDist, m_FlamaData.m_HammerLineSpacing);
        }

        FrimaEngine.AudioManager.Instance.PlaySound("FlamaUltimate_FireHammer_SFX", transform, 1f, 0f, 0f);

    }

    /// <summary>
    /// Spacing is added before each spawn, so the first effect sits one spacing out. A distance of
    /// 10 and spacing of 1 give effects at 1 through 10; spacing 3 gives 3, 6, 9, 12, past the
    /// distance. The spacing must be positive for the loop to end.
    /// </summary>
    private void CreateFireHammerLine(Vector3 aFrom, Vector3 aDir, float aDist, float aSpacing)
    {
        float dist = 0f;
        while (dist < aDist)
        {
            dist += aSpacing;

            GameObject psGO = FXManager.Instance.PlayFX(m_FlamaData.m_FireHammerRData, aFrom + aDir * dist, Vector3.forward, 2.5f, "CombatSpecific", -1, false).gameObject;
            FlamaUltimateHammer hammer = psGO.GetComponent<FlamaUltimateHammer>();

            // Init the trigger collider
            hammer.Init(this, GetPhaseDamage(m_FireHammerDamage), m_FlamaData.m_HammerHitDelay);
        }
    }
    #endregion

    #region ICE_DRAGON
    /// <summary>
    /// Triggers the animation, attaches a trail status effect set up for the circling duration
    /// against the knight layer, picks the nearest ring waypoint to start from, and starts the
    /// timer that ends the move.
    /// </summary>
    private void OnStateEnterIceDragon()
    {
        LookAtTarget();

        mAnimator.SetTrigger("IceDragon");

        // ADD THE TRAIL EFFECT
        m_IceDragonTrailEffect = this.AddStatusEffect<IceDragonTrailEffect>(true);
        IceDragonData trailData = PowerUtil.GetPowerData(EPower.ICE_DRAGON) as IceDragonData;

        // Init trail effect
        IceDragonTrailEffectData effectData = new IceDragonTrailEffectData();
        effectData.m_Duration = m_FlamaData.m_IceDragonCirclingDuration;
        effectData.m_StatusClass = typeof(IceDragonTrailEffect);
        effectData.m_ColliderRData = trailData.m_ColliderFX;
        effectData.m_TrailRData = trailData.m_TrailFX;
        effectData.m_HitLayer = LayerMaskConstants.KNIGHT;
        effectData.m_SpikeRiseDamage = m_IceDragonSpikeDamage;
        effectData.m_SpikeShatterDamage = m_IceDragonShatterDamage;
        effectData.m_SpeedModifier = 0.5f;
        effectData.m_AttackModifier = 0.5f;
        effectData.m_Parent = this;

        m_IceDragonTrailEffect.Init(effectData);

        // Look for the closest circle waypoint
        float minDist = -1;
        int minId = -1;
        for (int i = 0; i < m_IceDragonCirclePositions.Count; ++i)
        {
            // Distance from the boss to the waypoint at the knight's position plus the ring
            // offset.
            float dist = (mTarget.transform.position + m_IceDragonCirclePositions[i] - transform.position).magnitude;
            if (dist < minDist || minId < 0)
            {
                minDist = dist;
                minId = i;
            }
        }

        m_IceDragonCurTargetIndex = minId;

        // Timer for ice dragon
        StartCoroutine(IceDragonTimer());
    }

    private void OnStateUpdateIceDragon()
    {
        Vector3 waypointPos = mTarget.transform.position + m_IceDragonCirclePositions[m_IceDragonCurTargetIndex];
        // A waypoint counts as reached within 0.5 units. The index then steps to the next angle
        // and wraps from 40 back to 0, so the boss keeps circling.
        if ((transform.position - waypointPos).magnitude < 0.5f)
        {
            m_IceDragonCurTargetIndex++;
            if (m_IceDragonCurTargetIndex >= m_IceDragonCirclePositions.Count)
                m_IceDragonCurTargetIndex = 0;
        }

        MoveTowards(mTarget.transform.position + m_IceDragonCirclePositions[m_IceDragonCurTargetIndex], false, true);
    }

    IEnumerator IceDragonTimer()
    {
        // wait for the circling
        yield return new WaitForSeconds(m_FlamaData.m_IceDragonCirclingDuration);

        // stop it, and goto idle
        mAnimator.SetTrigger("IceDragonOut");

        // The state change comes from this timer, not from an animation event.
        ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
    }
    #endregion

    #region HAMMER_BOMB

    private void OnStateEnterHammerBomb()
    {
        LookAtTarget();

        // The bomb itself is launched by the HammerBomb animation event.
        mAnimator.SetTrigger("HammerBomb");
    }

    private void OnAnimEvent_HammerBomb()
    {
        FrimaEngine.AudioManager.Instance.PlaySound("FlamaUltimate_HammerBomb_SFX", transform, 1f, 0f, 0f);
        GameObject flamaBombGO = FXManager.Instance.PlayFX(m_FlamaData.m_FireBombBombRData, m_VisualReference.m_HammerBombLaunchPos.position,
                                                    Vector3.forward, 0f, "CombatSpecific", -1f, false).gameObject;

        FlamaUltimateHammerBomb flamaBomb = flamaBombGO.GetComponent<FlamaUltimateHammerBomb>();

        flamaBomb.Init(this,
                        GetPhaseDamage(m_HammerBombDamage),
                        m_FlamaData.m_HammerBombExploseDelay,
                        m_FlamaData.m_FireBombTelegraphRData,
                        m_FlamaData.m_FireBombRData);

        // Compute the shoot position : try to fall in front of knight (at a minimum distance)
        Vector3 delta = mTarget.transform.position - m_VisualReference.m_HammerBombLaunchPos.position;
        // Height is removed so the distance and offset are horizontal only.
        delta.y = 0;

        Vector3 shootPos;
        if (delta.magnitude > m_FlamaData.m_HammerBombFallDistFromPlayer)
        {
            shootPos = (mTarget.transform.position - delta.normalized * m_FlamaData.m_HammerBombFallDistFromPlayer);
        }
        else
        {
            shootPos = mTarget.transform.position;
        }

        // Shoot !
        flamaBomb.Shoot(shootPos, m_VisualReference.m_HammerBombLaunchPos.position);
    }
    #endregion

    #region FIRE_CYSTONE

    private void OnStateEnterFlameWreck()
    {
        // Damage stays blocked until GotoNextPhase enters PHASE_IDLE again.
        mCanBeHurt = false;

        LookAtTarget();

        mAnimator.SetTrigger("FlameWreck");
        FrimaEngine.AudioManager.Instance.PlaySound("FlamaUltimate_FlameWreck_SFX", transform, 1f, 0f, 0f);

        // The weapon effects are spawned only while mHP is above 1.
        if (mHP > 1)
        {
            // Play the FX on the VFX item (hammer) & weapon (sword)
            m_FlameWreckHammerGO = FXManager.Instance.PlayFX(m_FlamaData.m_FlameWreckHammerRData, 0f, "CombatSpecific", -1, false).gameObject;
            // Parenting and zeroing the local transform pins each effect onto its weapon anchor.
            m_FlameWreckHammerGO.transform.parent = m_VisualReference.m_HammerBombLaunchPos;
            m_FlameWreckHammerGO.transform.localPosition = Vector3.zero;
            m_FlameWreckHammerGO.transform.localRotation = Quaternion.identity;

            m_FlameWreckSwordGO = FXManager.Instance.PlayFX(m_FlamaData.m_FlameWreckSwordRData, 0f, "CombatSpecific", -1, false).gameObject;
            m_FlameWreckSwordGO.transform.parent = m_VisualReference.m_FlameWreckSword;
            m_FlameWreckSwordGO.transform.localPosition = Vector3.zero;
            m_FlameWreckSwordGO.transform.localRotation = Quaternion.identity;
        }
    }

    private void OnAnimEvent_NextPhase()
    {
        // Called by the FlameWreck animation; this is the only place the phase advances after a
        // health threshold.
        GotoNextPhase();
    }
    #endregion

    #region FIRE_CYCLONE

    private void OnStateUpdateFireCyclone()
    {
        // Uses >= with m_CycloneMinDistFromKnight (default 8), so exactly 8 units still means
        // approaching.
        if ((transform.position - mTarget.transform.position).magnitude >= m_FlamaData.m_CycloneMinDistFromKnight)
        {
            MoveTowards(mTarget.transform.position, false, true);
        }
        else
        {
            // Look At Knight
            LookAtTarget();

            mAnimator.SetTrigger("FireCyclone");
        }
    }


    void OnAnimEvent_FireCyclone()
    {
        // Run as a coroutine so the cyclone can be stopped after a timed wait.
        StartCoroutine(FireCycloneSequence());
    }

    /// <summary>
    /// Spawns the cyclone at the launch anchor, aligns it with that anchor's forward, waits
    /// m_CycloneDuration, then triggers the end animation and stops it. The sequence does not
    /// change state itself.
    /// </summary>
    IEnumerator FireCycloneSequence()
    {
        LookAtTarget();
        GameObject cycloneGO = FXManager.Instance.PlayFX(m_FlamaData.m_FireCycloneRData, m_VisualReference.m_FireCycloneLaunchPos.position,
                                                         Vector3.forward, 0f, "CombatSpecific", -1, false).gameObject;

        FrimaEngine.AudioManager.Instance.PlaySound("FlamaUltimate_FireCyclone_SFX", transform, 1f, 0f, 0f);

        cycloneGO.transform.forward = m_VisualReference.m_FireCycloneLaunchPos.forward;

        FlamaUltimateFireCyclone cyclone = cycloneGO.GetComponent<FlamaUltimateFireCyclone>();
        cyclone.Init(this, GetPhaseDamage(m_FireCycloneDamage), m_FlamaData.m_CycloneSpeed, m_FlamaData.m_CycloneStunDuration);

        yield return new WaitForSeconds(m_FlamaData.m_CycloneDuration);

        // stop spawning fx
        mAnimator.SetTrigger("FireCycloneEnd");
        cyclone.StopCyclone();
    }
    #endregion

    #region SLIME BLAST
    /// <summary>
    /// Clears the attack window flag and triggers the animation. With no combat zone it logs an
    /// error and returns without triggering, so the boss stays in SLIME_BLAST.
    /// </summary>
    private void OnStateEnterSlimeBlast()
    {
        LookAtTarget();
        m_SlimeBlastCanAttack = false;

        CombatZone zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        if (zone == null)
        {
            Debug.LogError("No combat zone - Slime Blast power connot run");
            return;
        }

        mAnimator.SetTrigger("SlimeBlast");
    }

    void OnAnimEvent_SlimeBlast()
    {
        // Started by name so that CheckForStuckKnight can stop it with StopCoroutine using the
        // same string.
        StartCoroutine("SlimeBlastSequence");
    }

    /// <summary>
    /// Plays the rain at the arena center plus the power's offset and waits the power's Duration.
    /// It then opens the attack window for m_SlimeBlastPostRainWaitDuration (default 4) before
    /// closing it and returning to idle.
    /// </summary>
    IEnumerator SlimeBlastSequence()
    {
        CombatZone zone = EnemySpawnManager.Instance.GetCurrentCombatZone();
        SlimeBlastData data = PowerUtil.GetPowerData(EPower.SLIME_BLAST) as SlimeBlastData;

        Vector3 zoneCenter = zone.m_Center.transform.position;

        // Play the rain FX, at the arena center
        GameObject rain = FXManager.Instance.PlayFX(data.m_SlimeBlastRain, zoneCenter + data.m_OffsetFromCenter, Vector3.forward, 0f, "Power", -1f, false).gameObject;
        SlimeBlastRain rainController = rain.GetComponentInChildren<SlimeBlastRain>();

        rainController.Init(this, m_SlimeBlastDamage, LayerMaskConstants.KNIGHT, m_FlamaData.m_SlimeBlastRadius);

        yield return new WaitForSeconds(data.Duration);

        mAnimator.SetTrigger("SlimeBlastOut");

        // We can start the attack (with delay if knight is already touch)
        m_SlimeBlastCanAttack = true;        
        // Runs alongside this sequence while the window is open.
        StartCoroutine(CheckForStuckKnight());

        // stop rain
        yield return new WaitForSeconds(m_FlamaData.m_SlimeBlastPostRainWaitDuration);

        m_SlimeBlastCanAttack = false;
        ChangeState(FLAMA_ULTIMATE_STATE.PHASE_IDLE);
    }

    /// <summary>
    /// Checks every frame whether the knight has a ParalyzedEffect. If so, it closes the window and
    /// stops SlimeBlastSequence so its closing switch to PHASE_IDLE does not run, then enters the
    /// attack state.
    /// </summary>
    IEnumerator CheckForStuckKnight()
    {
        while (m_SlimeBlastCanAttack)
        {
            if(mTarget.GetComponent<ParalyzedEffect>())
            {
                m_SlimeBlastCanAttack = false;
                StopCoroutine("SlimeBlastSequence");
                ChangeState(FLAMA_ULTIMATE_STATE.SLIME_BLAST_ATTACK);
            }
            yield return null;
        }
    }

    void OnStateEnterSlimeBlastAttack()
    {
        LookAtTarget();
        // Resets the flag so the update handler chases before attacking.
        m_SlimeBlastAttacking = false;
    }

    void OnStateEnterSlimeBlastUpdate()
    {
        if (!m_SlimeBlastAttacking)
        {
            MoveTowards(mTarget.transform.position, false, true);
            Debug.Log((mTarget.transform.position - transform.position).magnitude);
            // Chases until within m_SlimeBlastMinDistToAttack (default 1.5), then triggers the
            // attack once.
            if ((mTarget.transform.position - transform.position).magnitude < m_FlamaData.m_SlimeBlastMinDistToAttack)
            {

                m_SlimeBlastAttacking = true;

                mAnimator.SetTrigger("SlimeBlastAttack");
            }
        }
    }

    void OnAnimEvent_SlimeBlastAttack()
    {
        // Damage is applied through the m_MeleeHit sampler when the animation reaches the hit
        // frame.
        MeleeHit(m_MeleeHit, m_SlimeBlastDamage, false);
    }
    #endregion

    /// <summary>
    /// Needed for Muy Muy !
    /// </summary>
    public override void CancelAllAtacks()
    {
        // Find all objects with the special tag, and destroy them !
        GameObject[] gos = GameObject.FindGameObjectsWithTag(DEPENDENCY_TAG);
        // Only objects that are present and active are deactivated; inactive ones are left as they
        // are.
        for (int i = 0; i < gos.Length; ++i)
        {
            if (gos[i] != null && gos[i].activeSelf)
            {
                gos[i].SetActive(false);
            }
        }
    }
}
