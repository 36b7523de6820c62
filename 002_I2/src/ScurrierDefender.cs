/*
 * Drives a melee enemy that closes in on its target and, when in range and off cooldown, performs
 * a charged spear thrust that deals damage repeatedly while the thrust is active. Idle decides
 * between attacking and moving, moving hands back to idle once in range, and the attack state runs
 * damage ticks between the OnPiercingStrike and OnPiercingStrikeEnd callbacks. The thrust cooldown
 * ticks in all three states. A fire effect attached when spawning ends is stopped on KO and pooled
 * with the enemy, and the spear charge effect is pooled at strike end or KO.
 */
using UnityEngine;
using FrimaEngine;
public class ScurrierDefender : EnemyController {

    #region Variables
    public enum SCURRIER_DEFENDER_STATE : int
    {
        PIERCING_ATTACK = 9,
    }

    private ScurrierDefenderData m_Data;
    private ScurrierDefenderVisualReference m_VisualReference;
    /// <summary>
    /// Seconds until the next thrust may start; it ticks down only when UpdateCooldowns is called
    /// from idle, moving or the attack.
    /// </summary>
    private float m_PiercingStrikeCountdown;
    /// <summary>
    /// Seconds until the next damage tick while striking.
    /// </summary>
    private float m_StrikeDamageCooldown;

    /// <summary>
    /// Damage per tick, read from the progression table for the current level.
    /// </summary>
    private int m_PiercingStrikeDamage;
    /// <summary>
    /// Set between OnPiercingStrike and OnPiercingStrikeEnd; damage ticks only while it is true.
    /// </summary>
    private bool m_IsStriking;

    private GameObject m_SpearCharge;
    private GameObject m_Fire;
    #endregion

    #region Methods

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(SCURRIER_DEFENDER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPiercingAttack);
        mStateMachine.AddState(SCURRIER_DEFENDER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdatePiercingAttack);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning) {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetData() as ScurrierDefenderData;
        m_VisualReference = VisualReference as ScurrierDefenderVisualReference;
        
        // The first thrust waits one full cooldown after setup.
        m_PiercingStrikeCountdown = m_Data.m_PiercingStrikeCooldown;
    }

    protected override void OnExitSpawning()
    {
        base.OnExitSpawning();
        // Parented to the flame base so it follows the model; OnEnterKO stops it and OnEnterPool
        // pools it.
        m_Fire = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_GLOBLIN_FIRE, transform.position, Vector3.zero, 0f, "CombatSpecific").gameObject;
        m_Fire.transform.parent = m_VisualReference.m_FlameBase;
        m_Fire.transform.localPosition = Vector3.zero;
    }

    private void UpdateCooldowns()
    {
        m_PiercingStrikeCountdown -= Time.deltaTime;
    }

    private bool CanStartPiercingAttack()
    {
        if(m_PiercingStrikeCountdown > 0)
        {
            return false;
        }

        // Example: with range 3, a countdown of -0.1 and the target 2.5 away, the thrust can
        // start.
        return Vector3.Distance(transform.position, mTarget.transform.position) < m_Data.m_PiercingAttackRange;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        UpdateCooldowns();

        if (null == mTarget)
            return;

        // Piercing Strike
        if(CanStartPiercingAttack())
        {
            ChangeState(SCURRIER_DEFENDER_STATE.PIERCING_ATTACK);
            // Restarting the countdown here makes the cooldown run from the start of the thrust.
            m_PiercingStrikeCountdown = m_Data.m_PiercingStrikeCooldown;
        }
        // Move closer to target
        else
        {
            float distance = Vector3.Distance(transform.position, mTarget.transform.position);
            // Inside range but on cooldown, it stays idle without moving.
            if (distance > m_Data.m_PiercingAttackRange)
            {
                ChangeState(ENEMY_STATE.MOVING);
            }
        }
    }

    protected override void OnUpdateMoving()
    {
        base.OnUpdateMoving();

        UpdateCooldowns();
        if (null == mTarget)
        {
            ChangeState(ENEMY_STATE.IDLE);
            return;
        }
        LookAtTarget();

        float distance = Vector3.Distance(transform.position, mTarget.transform.position);

        // Piercing Strike
        if (CanStartPiercingAttack() || distance < m_Data.m_PiercingAttackRange)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
        else
        {
            MoveTowards(mTarget.transform.position, false);
        }
    }

    protected void OnEnterPiercingAttack()
    {
        mAnimator.SetTrigger("StartPiercingStrike");
        // The charge effect follows the spear, kept at its origin with no local rotation, until
        // OnPiercingStrikeEnd or OnEnterKO pools it.
        m_SpearCharge = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeCharge, m_VisualReference.m_Spear.transform.position, Vector3.forward, 4.6f, "CombatSpecific").gameObject;
        m_SpearCharge.transform.parent = m_VisualReference.m_Spear.transform;
        m_SpearCharge.transform.localPosition = Vector3.zero;
        m_SpearCharge.transform.localRotation = Quaternion.identity;

        m_IsStriking = false;

        // A zero damage countdown makes the first tick land on the first update after the strike
        // starts; with an interval of 0.25, later ticks follow every 0.25 seconds.
        m_StrikeDamageCooldown = 0;
    }

    protected void OnUpdatePiercingAttack()
    {
        UpdateCooldowns();

        if(m_IsStriking)
        {
            m_StrikeDamageCooldown -= Time.deltaTime;
            if (m_StrikeDamageCooldown <= 0)
            {
                m_StrikeDamageCooldown = m_Data.m_StrikeDmgInterval;
                CollisionSampler lCollision = ((ScurrierDefenderVisualReference)VisualReference).m_PiercingStrikeCollider;
                MeleeHit(lCollision, m_PiercingStrikeDamage, false);
            }
        }
        else
        {
            // Outside the active thrust, the attack sound is stopped every frame.
            MonoSingleton<AudioManager>.Instance.StopSound(GetEnemyData().Name + "_Attack_SFX");
        }
    }

    protected void OnPiercingStrike()
    {
        m_IsStriking = true;

        // Release effect, parented to the spear like the charge effect.
        GameObject lReleaseFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PiercingStrikeRelease, m_VisualReference.m_Spear.transform.position, Vector3.forward, 3f, "CombatSpecific").gameObject;
        lReleaseFX.transform.parent = m_VisualReference.m_Spear.transform;
        lReleaseFX.transform.localPosition = Vector3.zero;
        lReleaseFX.transform.localRotation = Quaternion.identity;

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", this.transform);
    }

    protected void OnPiercingStrikeEnd()
    {
        m_IsStriking = false;

        if (m_SpearCharge)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_SpearCharge, "CombatSpecific");
            m_SpearCharge = null;
        }

    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        // Piercing Strike
        EnemyProgressionTable lProgressionTable = GetEnemyData().ProgressionTable;

        EnemyLevelProgression lCurrentLevel = lProgressionTable[Level];

        // The level row must contain a Piercing_Strike entry.
        m_PiercingStrikeDamage = lCurrentLevel["Piercing_Strike"];
    }

    protected override void OnEnterKO()
    {

        // Only the fire's particle systems are stopped here; the object stays attached until
        // OnEnterPool pools it.
        if (m_Fire != null)
        {
            ParticleSystem[] particleSystems = m_Fire.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle_System in particleSystems)
            {
                particle_System.Stop();
            }
        }
        
        base.OnEnterKO();
        
        if (m_SpearCharge)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_SpearCharge, "CombatSpecific");
            m_SpearCharge = null;
        }
    }

    public override void OnEnterPool()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(m_Fire, "CombatSpecific");
        base.OnEnterPool();
    }
    #endregion

    public override void CancelAllAtacks()
    {
    }
}
