/*
 * Drives a ranged enemy that picks from its idle update between a close piercing strike, a spear
 * throw, and backing away when the target gets near. Two countdowns gate the attacks. SetupEnemy
 * fills them from the data asset, and they are refilled when an attack is chosen. They tick only
 * in the idle, moving, move-back and piercing-attack updates. OnSpearThrown, OnPiercingStrike and
 * OnPiercingStrikeEnd carry out the throw and the strike window. The thrown spear is a pooled
 * SpearProjectile, and the held spear model is hidden after each throw and shown again after a
 * reload delay.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class ScurrierSpearmaster : EnemyController {
    /// <summary>
    /// Numbering starts at 9, so THROW_SPEAR is 10 and PIERCING_ATTACK is 11; these share the state
    /// machine with base ENEMY_STATE values such as IDLE and MOVING.
    /// </summary>
    public enum SCURRIER_SPEARMASTER_STATE {
        MOVE_BACK = 9,
        THROW_SPEAR,
        PIERCING_ATTACK
    }

    private ScurrierSpearmasterData m_Data;
    private ScurrierSpearmasterVisualReference m_VisualReference;
    /// <summary>
    /// Seconds left before a piercing strike may start; it may go below zero while ticking and is
    /// refilled from m_PiercingStrikeCooldown when the strike is chosen.
    /// </summary>
    private float m_PiercingStrikeCountdown;
    private float m_ThrowSpearCountdown;
    private int m_PiercingStrikeDamage;
    /// <summary>
    /// True between OnPiercingStrike and OnPiercingStrikeEnd; only then does the piercing update
    /// deal damage.
    /// </summary>
    private bool m_IsStriking;
    private GameObject m_ThrownSpear;
    /// <summary>
    /// Seconds until the next piercing damage tick; set to zero on entry so the first tick lands on
    /// the first update after striking starts.
    /// </summary>
    private float m_StrikeDamageCooldown;
    /// <summary>
    /// Charge effect attached to the held spear; returned to the pool at strike end or on KO.
    /// </summary>
    private GameObject m_SpearCharge;

    /// <summary>
    /// MOVE_BACK runs on FixedUpdate while the two attack states run on Update.
    /// </summary>
    protected override void InitStateMachine() {
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnEnter, OnEnterMoveBack);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateMoveBack);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK, StateMachineGame.TypeActionState.OnExit, OnExitMoveBack);

        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.THROW_SPEAR, StateMachineGame.TypeActionState.OnEnter, OnEnterSpearThrow);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.THROW_SPEAR, StateMachineGame.TypeActionState.Update, OnUpdateThrowSpear);

        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterPiercingAttack);
        mStateMachine.AddState(SCURRIER_SPEARMASTER_STATE.PIERCING_ATTACK, StateMachineGame.TypeActionState.Update, OnUpdatePiercingAttack);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning) {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetData() as ScurrierSpearmasterData;
        m_VisualReference = VisualReference as ScurrierSpearmasterVisualReference;

        // Both attacks start on full cooldown, so with the defaults there is no throw before 3 s
        // and no piercing strike before 10 s of ticking.
        m_PiercingStrikeCountdown = m_Data.m_PiercingStrikeCooldown;
        m_ThrowSpearCountdown = m_Data.m_ThrowSpearCooldown;
    }

    private void UpdateCooldowns() {
        m_PiercingStrikeCountdown -= Time.deltaTime;
        m_ThrowSpearCountdown -= Time.deltaTime;
    }

    /// <summary>
    /// Reads mTarget's position, so mTarget must be set.
    /// </summary>
    private bool CanStartPiercingAttack() {
        if(m_PiercingStrikeCountdown > 0) {
            return false;
        }

        return Vector3.Distance(transform.position, mTarget.transform.position) < m_Data.m_PiercingAttackRange;
    }

    private bool CanThrowSpear() {
        if(m_ThrowSpearCountdown > 0) {
            return false;
        }

        return Vector3.Distance(transform.position, mTarget.transform.position) < m_Data.m_ThrowSpearRange;
    }

    protected override void OnUpdateIdle() {
        base.OnUpdateIdle();

        // Cooldowns tick before the target check, so they keep running while there is no target.
        UpdateCooldowns();

        if(mTarget == null) {
            return;
        }

        // Priority is piercing strike, then throw, then positioning. Example with defaults: target
        // 15 units away and throw countdown at 1.2 s gives no attack; 15 is neither within the
        // 10-unit flee distance nor beyond the 20-unit throw range, so the enemy stays idle.
        if(CanStartPiercingAttack()) {
            ChangeState(SCURRIER_SPEARMASTER_STATE.PIERCING_ATTACK);
            // The countdown is refilled when the attack is chosen, not when it ends.
            m_PiercingStrikeCountdown = m_Data.m_PiercingStrikeCooldown;
        } else if(CanThrowSpear()) {
            // Faces the target before the throw starts; the throw state keeps facing it each frame
            // but does not tick cooldowns.
            LookAtTarget();
            ChangeState(SCURRIER_SPEARMASTER_STATE.THROW_SPEAR);
            m_ThrowSpearCountdown = m_Data.m_ThrowSpearCooldown;
        } else {
            float distance = Vector3.Distance(transform.position, mTarget.transform.position);
            if(distance <= m_Data.m_MinTargetDistToFlee) {
                ChangeState(SCURRIER_SPEARMASTER_STATE.MOVE_BACK);
            } else if(distance > m_Data.m_ThrowSpearRange) {
                ChangeState(ENEMY_STATE.MOVING);
            }
        }
    }

    protected override void OnUpdateMoving() {
        base.OnUpdateMoving();

        UpdateCooldowns();
        LookAtTarget();

        float distance = Vector3.Distance(transform.position, mTarget.transform.position);

        // Returns to idle as soon as the target is inside throw range, letting idle choose between
        // attacking, waiting and fleeing.
        if(CanStartPiercingAttack() || CanThrowSpear() || distance < m_Data.m_ThrowSpearRange) {
            ChangeState(ENEMY_STATE.IDLE);
        } else {
            MoveTowards(mTarget.transform.position);
        }
    }

    protected void OnEnterMoveBack() {
        // Undone by the matching +0.5 in OnExitMoveBack, so each entry must be paired with an
        // exit.
        ChangeMoveSpeed(-0.5f);
        mAnimator.SetBool("IsMovingBack", true);
    }

    protected void OnExitMoveBack() {
        ChangeMoveSpeed(0.5f);
        mAnimator.SetBool("IsMovingBack", false);
    }

    protected void OnUpdateMoveBack() {
        UpdateCooldowns();
        LookAtTarget();
        float distance = Vector3.Distance(transform.position, mTarget.transform.position);

        // Leaves once past the flee distance or when either attack is ready, handing the choice
        // back to idle.
        if(CanStartPiercingAttack() || CanThrowSpear() || distance > m_Data.m_MinTargetDistToFlee) {
            ChangeState(ENEMY_STATE.IDLE);
        } else {
            // Aims 4 units straight away from the target, then clamps that point into the arena.
            // Example: self at the origin and target at (3,0,0) give (-3,0,0), which normalized
            // and scaled by 4 is (-4,0,0).
            Vector3 safeSpot = transform.position - mTarget.transform.position;
            Vector3 target = transform.position + safeSpot.normalized * 4f;
            target = CombatManager.Instance.GetClosestPositionInArenaForObject(GetComponent<Collider>(), target, 0f);

            MoveTowards(target, false, false);
        }
    }    

    /// <summary>
    /// Spawns the projectile at the held spear and aims it at where the target stands at this
    /// moment, so a moving target can leave the landing point.
    /// </summary>
    private void OnSpearThrown() {
        m_ThrownSpear = FXManager.Instance.PlayFX(m_Data.m_Spear, m_VisualReference.m_Spear.transform.position, transform.forward).gameObject;
        m_ThrownSpear.transform.forward = m_VisualReference.m_VisualParent.forward;
        SpearProjectile spear = m_ThrownSpear.GetComponent<SpearProjectile>();
        // The projectile carries the base Damage, not the piercing strike value.
        spear.Shoot(mTarget.transform.position, Damage, this, m_Data.m_SpearImpact);

        m_VisualReference.m_Spear.SetActive(false);
        // Started by name, so renaming ReloadSpear breaks the reload without a compile error.
        StartCoroutine("ReloadSpear");
        AudioManager.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform);
    }

    /// <summary>
    /// Shows the held spear again after 2 seconds of scaled game time.
    /// </summary>
    private IEnumerator ReloadSpear() {
        float reloadTime = 2.0f;
        while(reloadTime > 0) {
            reloadTime -= Time.deltaTime;
            yield return null;
        }
        m_VisualReference.m_Spear.SetActive(true);
    }

    protected void OnEnterSpearThrow() {
        mAnimator.SetTrigger("StartThrowSpear");
    }

    protected void OnUpdateThrowSpear() {
        LookAtTarget();
    }

    protected void OnEnterPiercingAttack() {
        m_VisualReference.m_Spear.SetActive(true);
        mAnimator.SetTrigger("StartPiercingStrike");
        // Parented to the held spear with zeroed local offset and rotation so it follows the spear
        // through the animation.
        m_SpearCharge = FXManager.Instance.PlayFX(m_Data.m_PiercingStrikeCharge, m_VisualReference.m_Spear.transform.position, Vector3.forward).gameObject;
        m_SpearCharge.transform.parent = m_VisualReference.m_Spear.transform;
        m_SpearCharge.transform.localPosition = Vector3.zero;
        m_SpearCharge.transform.localRotation = Quaternion.identity;
        // Reset here so a strike window from an earlier attack cannot carry into this one.
        m_IsStriking = false;
        m_StrikeDamageCooldown = 0;
    }

    protected void OnUpdatePiercingAttack() {
        UpdateCooldowns();

        // Damage repeats every m_StrikeDmgInterval while striking; with the default 0.2 s, a
        // one-second window gives about five hits, the first on the first frame.
        if(m_IsStriking) {
            m_StrikeDamageCooldown -= Time.deltaTime;
            if(m_StrikeDamageCooldown <= 0) {
                m_StrikeDamageCooldown = m_Data.m_StrikeDmgInterval;
                CollisionSampler sampler = (VisualReference as ScurrierSpearmasterVisualReference).m_PiercingStrikeCollider;
                MeleeHit(sampler, m_PiercingStrikeDamage, false);
            }
        } else {
            // Outside the strike window the special-attack sound is stopped every frame, which
            // cuts it off right after OnPiercingStrikeEnd.
            AudioManager.Instance.StopSound(GetEnemyData().Name + "_SpecialAttack_SFX");
        }
    }

    protected void OnPiercingStrike() {
        m_IsStriking = true;  
        // The release effect is attached to the spear the same way as the charge effect.
        GameObject spearRelease = FXManager.Instance.PlayFX(m_Data.m_PiercingStrikeRelease, m_VisualReference.m_Spear.transform.position, Vector3.forward, 3f).gameObject;
        spearRelease.transform.parent = m_VisualReference.m_Spear.transform;
        spearRelease.transform.localPosition = Vector3.zero;
        spearRelease.transform.localRotation = Quaternion.identity;

        AudioManager.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform);
    }

    protected void OnPiercingStrikeEnd() {
        m_IsStriking = false;
        // Unity's bool test on a GameObject also treats a destroyed object as absent; clearing the
        // field keeps KO from pooling it a second time.
        if(m_SpearCharge) {
            FXManager.Instance.AddToPool(m_SpearCharge, "CombatGeneric");
            m_SpearCharge = null;
        }
    }

    protected override void InitEnemyStats() {
        base.InitEnemyStats();
        EnemyProgressionTable table = GetEnemyData().ProgressionTable;
        EnemyLevelProgression prog = table[Level];
        // Piercing damage comes from the level row's "Piercing_Strike" entry, so it scales with
        // Level apart from Damage.
        m_PiercingStrikeDamage = prog["Piercing_Strike"];
    }

    protected override void OnEnterKO() {
        base.OnEnterKO();
        // Pools the charge effect if the enemy is knocked out before OnPiercingStrikeEnd ran.
        if(m_SpearCharge) {
            FXManager.Instance.AddToPool(m_SpearCharge, "CombatGeneric");
            m_SpearCharge = null;
        }
    }

    public override void CancelAllAtacks() {
    }
}
