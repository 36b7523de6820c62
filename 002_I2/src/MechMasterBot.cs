/*
 * Summoned ally bot driven by a state machine. Init subscribes to the power's end and cancel
 * events and sets NONE, whose entry jumps straight to SPAWN. After 2 s the bot goes IDLE and walks
 * toward random points around the caster, which RandomizeDirection picks again every second. When
 * an enemy is within detect range it SEEKs, and it ATTACKs once within 2.5 units. Animation events
 * then call OnAttackHit to deal damage and OnAttackDone to switch to WAIT, which the next
 * direction pick turns back into IDLE. A power end or cancel moves the bot to DISSAPEAR, and
 * entering the pool removes the event subscriptions.
 */
using System;
using System.Collections;
using FrimaEngine;
using UnityEngine;

public class MechMasterBot : UnityBehaviour , IPoolableObject
{
    private const string ATTACK_SOUND = "MechMaster_Attack_SFX";
    /// <summary>
    /// Distances in world units. PATROL_TRESHOLD also serves as the seconds between patrol point
    /// picks.
    /// </summary>
    private const float PATROL_ARRIVAL_TRESHOLD = 1.5f;
    private const float PATROL_TRESHOLD = 1f;
    private const float ATTACK_ARRIVAL_TRESHOLD = 2.5f;
    private const float ATTACK_GOTO_TRESHOLD = 1.5f;
    private readonly string[] FOOTSTEP_SOUNDS = new string[] {
        "MechMaster_Footstep01_SFX",
        "MechMaster_Footstep02_SFX",
        "MechMaster_Footstep03_SFX",
        "MechMaster_Footstep04_SFX",
        "MechMaster_Footstep05_SFX"
    };

    private MechMasterData m_Data;
    private StateMachine m_StateMachine;
    private Animator m_Animator;
    private Rigidbody m_Body;
    private Collider m_Collider;

    private Vector3 m_DirToGo;
    private float m_SpawnTimer = 0.0f;
    private CharacterController m_Target;
    /// <summary>
    /// Handles kept so each routine can be stopped before it is started again.
    /// </summary>
    private Coroutine m_AttackRoutine;
    private Coroutine m_PatrolRoutine;

    public virtual void Init(MechMasterData aData , Vector3 aSpawnPos)
    {
        // These subscriptions are removed in the event handlers and in OnEnterPool.
        PowerActivationManager.Instance.PowerDurationDone += OnPowerDurationDone;
        PowerActivationManager.Instance.PowerCanceled += OnPowerCanceled;

        m_Data = aData;
        m_SpawnTimer = 0.0f;
        m_Animator = GetComponent<Animator>();
        m_Body = GetComponent<Rigidbody>();
        m_Collider = GetComponent<Collider>();

        m_DirToGo = Vector3.zero;

        // The state machine is built once and reused when a pooled bot is initialised again.
        if (m_StateMachine == null)
        {
            InitStateMachine();
            m_StateMachine.SetState(MECH_MASTER_BOT.NONE);
        }
        else
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.NONE);
        }
    }

    /// <summary>
    /// IDLE and SEEK are registered on FixedUpdate because they set Rigidbody velocity; the other
    /// states use Update.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_StateMachine != null)
            m_StateMachine.SMFixedUpdate();
    }
    private void Update()
    {
        if (m_StateMachine != null)
            m_StateMachine.SMUpdate();
    }

    private void InitStateMachine()
    {
        m_StateMachine = new StateMachine();

        m_StateMachine.AddState(MECH_MASTER_BOT.SPAWN, StateMachine.TypeActionState.OnEnter, OnEnterSpawn);
        m_StateMachine.AddState(MECH_MASTER_BOT.SPAWN, StateMachine.TypeActionState.Update, OnUpdateSpawn);

        m_StateMachine.AddState(MECH_MASTER_BOT.ATTACK, StateMachine.TypeActionState.OnEnter, OnEnterAttack);
        m_StateMachine.AddState(MECH_MASTER_BOT.ATTACK, StateMachine.TypeActionState.Update, OnUpdateAttack);
        m_StateMachine.AddState(MECH_MASTER_BOT.ATTACK, StateMachine.TypeActionState.OnExit, OnExitAttack);

        m_StateMachine.AddState(MECH_MASTER_BOT.IDLE, StateMachine.TypeActionState.OnEnter, OnEnterIdle);
        m_StateMachine.AddState(MECH_MASTER_BOT.IDLE, StateMachine.TypeActionState.FixedUpdate, OnUpdateIdle);

        m_StateMachine.AddState(MECH_MASTER_BOT.SEEK, StateMachine.TypeActionState.OnEnter, OnEnterSeek);
        m_StateMachine.AddState(MECH_MASTER_BOT.SEEK, StateMachine.TypeActionState.FixedUpdate, OnUpdateSeek);

        m_StateMachine.AddState(MECH_MASTER_BOT.WAIT, StateMachine.TypeActionState.OnEnter, OnEnterWait);

        m_StateMachine.AddState(MECH_MASTER_BOT.DISSAPEAR, StateMachine.TypeActionState.OnEnter, OnEnterDissapear);

        m_StateMachine.AddState(MECH_MASTER_BOT.NONE, StateMachine.TypeActionState.OnEnter, OnEnterNone);
    }

    #region STATE MACHINE METHODS
    private void OnEnterSpawn()
    {
        m_SpawnTimer = 0.0f;
        m_Body.velocity = Vector3.zero;
    }

    private void OnUpdateSpawn()
    {
        m_SpawnTimer += Time.deltaTime;
        // Bot stays still for 2 s after spawning.
        if (m_SpawnTimer >= 2.0f)
        {
            m_SpawnTimer = 0.0f;
            m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
        }
    }

    private void OnEnterAttack()
    {
        m_Body.velocity = Vector3.zero;

        if (m_AttackRoutine != null)
            StopCoroutine(m_AttackRoutine);
        m_AttackRoutine = StartCoroutine(Attack());
    }

    private void OnUpdateAttack()
    {
        if (m_Target != null)
        {
            // Faces the target each frame; leaves for SEEK beyond 2.5 units or for IDLE when the
            // target dies.
            transform.LookAt(m_Target.transform.position);

            if (m_Target.IsDead())
            {
                m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
            }
            else if (Vector3.Distance(transform.position, m_Target.transform.position) > ATTACK_ARRIVAL_TRESHOLD)
            {
                m_StateMachine.SetState(MECH_MASTER_BOT.SEEK);
            }
        }
        else
        {
            if (m_AttackRoutine != null)
                StopCoroutine(m_AttackRoutine);
            m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
        }
    }

    private void OnExitAttack()
    {
        // Leaving ATTACK always stops the attack routine.
        m_Animator.SetBool("IsIdle", false);
        if (m_AttackRoutine != null)
            StopCoroutine(m_AttackRoutine);
    }

    private void OnEnterIdle()
    {
        m_Animator.SetBool("IsIdle", false);
        m_Animator.SetBool("IsRunning", true);

        if (m_PatrolRoutine != null)
            StopCoroutine(m_PatrolRoutine);
        m_PatrolRoutine = StartCoroutine(RandomizeDirection());
    }

    private void OnUpdateIdle()
    {
        if (LookForTarget())
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.SEEK);
        }
        else if (Vector3.Distance(transform.position, m_DirToGo) <= PATROL_ARRIVAL_TRESHOLD)
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.WAIT);
        }
        else
        {
            Patrol();
        }
    }

    private void OnEnterSeek()
    {
        StopCoroutine(RandomizeDirection());
    }

    private void OnUpdateSeek()
    {
        // m_Target was set by LookForTarget just before IDLE switched here, and it is not
        // refreshed while seeking.
        if (Vector3.Distance(transform.position, m_Target.transform.position) <= ATTACK_ARRIVAL_TRESHOLD)
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.ATTACK);
        }
        else
        {
            GoToTarget();
        }
    }

    private void OnEnterWait()
    {
        m_Body.velocity = Vector3.zero;
        m_Animator.SetBool("IsRunning", false);
        m_Animator.SetBool("IsIdle", true);
    }

    private void OnEnterNone()
    {
        m_StateMachine.SetState(MECH_MASTER_BOT.SPAWN);
    }

    private void OnEnterDissapear()
    {
        StopAllCoroutines();
        m_Body.velocity = Vector3.zero;
        m_Animator.SetBool("IsRunning", false);
        m_Animator.SetBool("IsIdle", true);
    }
    #endregion

    /// <summary>
    /// Each cycle triggers the attack animation and then waits m_BotAttackFrequency seconds. A dead
    /// target only yields frames until OnUpdateAttack leaves the state.
    /// </summary>
    private IEnumerator Attack()
    {
        while (m_Target != null)
        {
            if (!m_Target.IsDead())
            {
                m_Animator.SetBool("IsIdle", false);
                m_Animator.SetTrigger("Attack");

                yield return new WaitForSeconds(m_Data.m_BotAttackFrequency);

                m_Animator.SetBool("IsIdle", true);
            }
            else
            {
                yield return null;
            }
        }
    }

    // exec when the animation attack is on the attack
    protected void OnAttackHit()
    {
        // Blue damage attributed to the caster, dealt at the animation's impact frame.
        HitData hitData = new HitData(
            PowerUtil.GetDamage(
                m_Data.m_BotFlatDamage,
                m_Data.m_BotDamageBonusPercent,
                EPowerColor.BLUE),
            m_Data.m_Caster,
            EPowerColor.BLUE);
        if (!this.m_Target.IsDead())
        {
            GameAudioManager.Instance.Play3DSoundWithParent(ATTACK_SOUND, m_Target.transform);
            this.m_Target.ReceiveHit(hitData);
        }
    }
    // exec when the animation attack is on the attack done
    protected virtual void OnAttackDone()
    {
        // Does not override DISSAPEAR, so a late animation event cannot revive the bot.
        if (!this.m_StateMachine.CompareState(MECH_MASTER_BOT.DISSAPEAR))
        {
            this.m_StateMachine.SetState(MECH_MASTER_BOT.WAIT);
        }
    }
    private void OnFirstFootStep()
    {
        // Footstep events each pick one of the five sounds at random.
        int i = UnityEngine.Random.Range(0, FOOTSTEP_SOUNDS.Length);
        GameAudioManager.Instance.Play3DSoundWithParent(FOOTSTEP_SOUNDS[i], transform);
    }

    private void OnSecondFootStep()
    {
        int i = UnityEngine.Random.Range(0, FOOTSTEP_SOUNDS.Length);
        GameAudioManager.Instance.Play3DSoundWithParent(FOOTSTEP_SOUNDS[i], transform);
    }

    private void GoToTarget()
    {
        // OnUpdateSeek calls this only beyond 2.5 units, so on that path this 1.5 check passes.
        if (Vector3.Distance(this.transform.position, m_Target.transform.position) > ATTACK_GOTO_TRESHOLD)
        {
            transform.LookAt(this.m_Target.transform.position);
            this.m_Body.velocity = m_Data.m_BotSpeed * this.transform.forward;
        }
    }

    private void Patrol()
    {
        // Moves along the facing set by LookAt in RandomizeDirection. It is called only beyond 1.5
        // units, so the 1 unit check passes on that path.
        if (Vector3.Distance(this.transform.position, m_DirToGo) > PATROL_TRESHOLD)
        {
            this.m_Body.velocity = m_Data.m_BotSpeed * this.transform.forward;
        }
    }

    private bool LookForTarget()
    {
        bool rslt = false;

        // Picks the closest enemy within m_BptDetectRange on each idle tick, overwriting m_Target
        // with null when none is found.
        this.m_Target = CombatEnemyUtil.GetClosestEnemyInRange(this.transform.position, m_Data.m_BptDetectRange);
        if (this.m_Target != null)
        {
            rslt = true;
        }
        return rslt;

    }

    private IEnumerator RandomizeDirection()
    {
        while (true)
        {
            m_DirToGo = CombatEnemyUtil.GetRandomPositionAround(m_Data.m_Caster.transform, m_Data.m_BotPatrolRadius);

            this.transform.LookAt(this.m_DirToGo);
            if (!CombatManager.Instance.IsPositionInsideArena(m_DirToGo))
            {
                this.m_DirToGo = CombatManager.Instance.GetClosestPositionInArenaForObject(
                    this.m_Collider,
                    m_DirToGo);
            }
            yield return new WaitForSeconds(PATROL_TRESHOLD);

            // WAIT therefore lasts until the next point pick, at most about 1 s.
            if (this.m_StateMachine.CompareState(MECH_MASTER_BOT.WAIT))
            {
                this.m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
            }
        }
    }

    void OnPowerDurationDone(EPower aPower) 
    {
        if (m_Data.PowerID == aPower)
        {
            // Only the duration event is removed here; the cancel handler stays until OnEnterPool.
            PowerActivationManager.Instance.PowerDurationDone -= OnPowerDurationDone;
            m_StateMachine.SetState(MECH_MASTER_BOT.DISSAPEAR);
        }
    }
    void OnPowerCanceled(EPower aPower) 
    {
        if (m_Data.PowerID == aPower)
        {
            PowerActivationManager.Instance.PowerDurationDone -= OnPowerDurationDone;
            PowerActivationManager.Instance.PowerCanceled -= OnPowerCanceled;
            m_StateMachine.SetState(MECH_MASTER_BOT.DISSAPEAR);
        }
    }

    public void OnEnterPool()
    {
        // Removing a handler that is not subscribed is a no-op, so this is fine after either event
        // handler has already run.
        PowerActivationManager.Instance.PowerDurationDone -= OnPowerDurationDone;
        PowerActivationManager.Instance.PowerCanceled -= OnPowerCanceled;
        transform.rotation = Quaternion.identity;
    }

    public void OnExitPool()
    {
    }
}
