/*
 * Moves a pooled fire tornado across the arena and captures the enemies it touches. Its collision
 * sampler reports touched enemies: ordinary ones are crowd-controlled into spinning with it, while
 * those carrying the untargetable flag are instead hit on a repeating timer. Each frame the
 * tornado steers a little toward the closest enemy it holds, or toward the caster when there is
 * none, and moves at m_Speed. Leaving the arena or screen edge releases every held enemy and
 * detaches the collision handlers until it comes back. Init subscribes to power-end events,
 * ManageDone removes them, and the pool callbacks attach and detach the collision handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaEngine;

public class FireTornado : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// Flag tested against an enemy's TargetType in OnHitEnemy to choose periodic damage over
    /// trapping.
    /// </summary>
    private const int UNTARGETABLE_TARGET_TYPE = 4;

    public CollisionSampler m_CollisionSampler;
    protected float m_Speed = 3f;
    /// <summary>
    /// Overwritten in Init. At runtime it doubles as the countdown to the next periodic hit in
    /// ProcessNotSpinningEnemies.
    /// </summary>
    protected float m_HitFrequency = 5.0f;
    protected int m_Damage;
    /// <summary>
    /// Enemies trapped in the tornado through TrappedInTornadoBehavior.
    /// </summary>
    protected List<EnemyController> m_SpinningEnemyList = new List<EnemyController>();
    /// <summary>
    /// Flagged enemies that are not trapped but take damage each time the hit timer expires.
    /// </summary>
    protected List<EnemyController> m_NotSpinningEnemyList = new List<EnemyController>();
    protected Vector3 m_Direction;
    private Transform m_NextTarget;
    private FireTornadoData m_Data;
    /// <summary>
    /// Tracks whether handlers were detached at the arena edge, so they are reattached once on
    /// return.
    /// </summary>
    private bool m_IsOutOfArena;
    protected CharacterController m_Caster;

    /// <summary>
    /// The direction is normalised so that m_Speed is in units per second. Damage is computed once
    /// here from the data's flat and attack-power values.
    /// </summary>
    public virtual void Init(Vector3 aDirection, CharacterController aCaster)
    {
        m_Caster = aCaster;
        m_Data = PowerUtil.GetPowerData(EPower.FIRE_TORNADO) as FireTornadoData;
        m_Speed = m_Data.m_MoveSpeed;
        m_HitFrequency = m_Data.m_HitFrequency;
        m_Damage = PowerUtil.GetDamage(m_Data.m_HitFlatBaseDamage, m_Data.m_HitAttackPowerPercent, m_Data.PowerColor);
        aDirection.Normalize();
        m_Direction = aDirection;
        // Both lists are empty on a fresh Init, so this finds no target and the tornado first
        // heads toward the caster.
        GetNextTarget();
        // Subscribes for this instance; the handlers react only to events whose power ID matches
        // FIRE_TORNADO.
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
    }

    protected void OnPowerDurationDone(EPower aPower)
    {
        if (aPower == m_Data.PowerID)
        {
            ManageDone();
        }
    }

    protected void OnPowerCanceled(EPower aPower)
    {
        if (aPower == m_Data.PowerID)
        {
            ManageDone();
        }
    }

    protected virtual void ManageDone()
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
        EndTornado();
    }

    /// <summary>
    /// Candidates are only the enemies this tornado already holds, not all enemies. If none is
    /// found, m_NextTarget keeps its previous value.
    /// </summary>
    protected void GetNextTarget()
    {
        List<EnemyController> availableTarget = new List<EnemyController>();
        availableTarget.AddRange(m_SpinningEnemyList);
        availableTarget.AddRange(m_NotSpinningEnemyList);
        CharacterController nextTargetController = CombatEnemyUtil.GetClosestEnemy(transform.position, availableTarget.ConvertAll<CharacterController>(e => e));
        if (nextTargetController != null)
        {
            m_NextTarget = nextTargetController.transform;
        }
    }

    protected virtual void OnHitEnemy(GameObject aEnemy)
    {
        EnemyController enemyController = aEnemy.GetComponent<EnemyController>();
        if (enemyController != null)
        {
            // The enemy's TargetType is read as int flags and checked for the untargetable bit.
            if (FlagHelper.ContainsFlag((int)enemyController.GetEnemyData().TargetType, UNTARGETABLE_TARGET_TYPE))
            {
                 if (!m_NotSpinningEnemyList.Contains(enemyController)) m_NotSpinningEnemyList.Add(enemyController);
            }
            else
            {
                // Membership check so each enemy receives the crowd control only once, with the
                // tornado's transform, effect-adjusted frequency, damage and caster.
                if (m_SpinningEnemyList.IndexOf(enemyController) == -1)
                {
                    m_SpinningEnemyList.Add(enemyController);
                    enemyController.GetCrowdControlled(new CrowdControlledInfo("TrappedInTornado", typeof(TrappedInTornadoBehavior), ECrowdControlPriority.MAX, transform, PowerUtil.GetEffect(m_Data.m_HitFrequency, m_Data.PowerColor), m_Damage, m_Caster));
                }
            }

        }
    }

    /// <summary>
    /// Only the non-spinning list loses the enemy; trapped enemies stay until ReleaseEnemies.
    /// </summary>
    private void OnReleaseEnemy(GameObject aEnemy)
    {
        EnemyController enemyController = aEnemy.GetComponent<EnemyController>();
        if (enemyController != null)
        {
            m_NotSpinningEnemyList.Remove(enemyController);
        }
    }

    protected virtual void Update()
    {
        if (m_NextTarget == null)
        {
            GetNextTarget();
        }
        else
        { 
            // Assumes the target carries an EnemyController, which is used for the list and death
            // checks below.
            EnemyController nextTargetController = m_NextTarget.GetComponent<EnemyController>();
            if (!m_SpinningEnemyList.Contains(nextTargetController) || !m_NotSpinningEnemyList.Contains(nextTargetController) || nextTargetController.IsDead())
            {
                GetNextTarget();
            }
        }

        Vector3 targetDir;
        if (m_NextTarget != null)
        {
            targetDir = m_NextTarget.position;

        }
        else
        {
            targetDir = m_Caster.transform.position;
        }
        // Turns at most PI/80 radians (2.25 degrees) per frame, with magnitude delta 0 so the unit
        // length is kept. At 60 frames per second that is about 135 degrees per second, so turning
        // speed depends on frame rate.
        m_Direction = Vector3.RotateTowards(m_Direction, targetDir - transform.position, Mathf.PI / 80.0f, 0);
        ProcessNotSpinningEnemies();
        transform.position = transform.position + m_Direction * (m_Speed * Time.deltaTime);
        // At the edge the tornado releases everything and stops capturing; on return the else
        // branch reattaches the handlers.
        if (DetectArenaLimit())
        {
            m_IsOutOfArena = true;
            m_CollisionSampler.OnCollisionStart -= OnHitEnemy;
            m_CollisionSampler.OnCollisionEnd -= OnReleaseEnemy;
            ReleaseEnemies();
        }
        else if (m_IsOutOfArena)
        {
            Debug.Log("NOT OUT OF ARENA");
            m_IsOutOfArena = false;
            m_CollisionSampler.OnCollisionStart += OnHitEnemy;
            m_CollisionSampler.OnCollisionEnd += OnReleaseEnemy;
        }
    }

    private bool DetectArenaLimit()
    {
        // The tornado's own position is converted to viewport space, and only its horizontal
        // screen coordinate is tested.
        Vector3 playerPosition = Camera.main.WorldToViewportPoint(transform.position);
        int layerMask = 0;
        layerMask = (1 << 20);
        // Edge when a collider on layer 20 lies within 2 units along the travel direction, or the
        // tornado is in the outer 10 percent of the screen on either side.
        if (Physics.Raycast(transform.position, m_Direction, 2.0f, layerMask) || (playerPosition.x < 0.1f || playerPosition.x > 0.9f))
        {
            return true;
        }
        return false;
    }

    private void ReleaseEnemies()
    {
        // Iterates backwards so destroyed entries can be removed by index without skipping the
        // next one.
        for (int i = m_SpinningEnemyList.Count - 1; i >= 0 ; i--)
        {
            if (m_SpinningEnemyList[i] == null)
            {
                m_SpinningEnemyList.RemoveAt(i);
                continue;
            }
            TrappedInTornadoBehavior script = m_SpinningEnemyList[i].GetComponent<TrappedInTornadoBehavior>();
            if (script != null)
            {
                script.ReleaseFromTornado();
            }   
        }
        m_SpinningEnemyList.Clear();
        m_NotSpinningEnemyList.Clear();
    }

    /// <summary>
    /// Releases all held enemies; subclasses can override this to add their own ending.
    /// </summary>
    protected virtual void EndTornado()
    {
        ReleaseEnemies();
    }

    protected virtual void ProcessNotSpinningEnemies()
    {
        // Counts down by frame time; an expiry hits every listed enemy once, with yellow colour
        // and the caster as hitter.
        m_HitFrequency -= Time.deltaTime;
        if (m_HitFrequency <= 0)
        {
            for (int i = 0; i < m_NotSpinningEnemyList.Count; i++)
            {
                if (m_NotSpinningEnemyList[i] == null)
                {
                    m_NotSpinningEnemyList.RemoveAt(i);
                    continue;
                }
                m_NotSpinningEnemyList[i].ReceiveHit(new HitData(m_Damage, m_Caster, EPowerColor.YELLOW));
            }
            // After the first hit the interval comes from PowerUtil.GetEffect, while the first
            // interval uses the raw data value set in Init.
            m_HitFrequency = PowerUtil.GetEffect(m_Data.m_HitFrequency, m_Data.PowerColor);
        }
    }

    /// <summary>
    /// Unsubscribes every handler, empties both lists and drops the target, so a reused instance
    /// starts with no stale enemies, and counts as inside the arena, so that re-entry doesn't subscribe the handlers again.
    /// </summary>
    public void OnEnterPool()
    {
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
        m_CollisionSampler.OnCollisionStart -= OnHitEnemy;
        m_CollisionSampler.OnCollisionEnd -= OnReleaseEnemy;
        m_SpinningEnemyList.Clear();
        m_NotSpinningEnemyList.Clear();
        m_NextTarget = null;
        m_IsOutOfArena = false;
    }

    /// <summary>
    /// Pairs with the unsubscription in OnEnterPool, so each reuse holds exactly one subscription
    /// per collision event.
    /// </summary>
    public void OnExitPool()
    {
        m_CollisionSampler.OnCollisionStart += OnHitEnemy;
        m_CollisionSampler.OnCollisionEnd += OnReleaseEnemy;
    }
}
