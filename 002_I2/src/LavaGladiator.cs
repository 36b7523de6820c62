/*
 * Drives a melee enemy that walks to its target, swings within 3 units and periodically shouts a
 * war cry that buffs nearby enemies. Idle chooses the next action: war cry first, then attack,
 * otherwise move. Moving drops back to idle when in range or when the cry is ready. OnAttackHit,
 * OnWarCryShouted and PlayAttackSound are not called in this class; they carry the damage, the
 * ally search and the attack sound. The ally list filled by OnWarCryShouted is consumed and
 * cleared by the ManageFireAuras coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class LavaGladiator : EnemyController
{
    public enum LAVA_GLADIATOR_STATE
    {
        /// <summary>
        /// ATTACK is 9 and WARCRY follows as 10.
        /// </summary>
        ATTACK = 9,
        WARCRY
    }

    private const float MELEE_RANGE = 3f;
    /// <summary>
    /// Seconds before allies receive their aura and buffs. It is reused as the extra wait before
    /// their auras are pooled.
    /// </summary>
    private const float CRY_TIME_TO_REACH_ENEMIES = 0.7f;

    LavaGladiatorData mData;
    /// <summary>
    /// Seconds until the next war cry. It ticks down in IDLE, MOVING and ATTACK, and resets on
    /// entering WARCRY.
    /// </summary>
    float m_WarCryCountdown;
    /// <summary>
    /// Filled by OnWarCryShouted and emptied at the end of ManageFireAuras.
    /// </summary>
    List<EnemyController> m_EnemiesInRange;
    
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_GLADIATOR_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, this.OnEnterAttack);
        mStateMachine.AddState(LAVA_GLADIATOR_STATE.ATTACK, StateMachineGame.TypeActionState.Update, this.OnUpdateAttack);
        mStateMachine.AddState(LAVA_GLADIATOR_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, this.OnExitAttack);

        mStateMachine.AddState(LAVA_GLADIATOR_STATE.WARCRY, StateMachineGame.TypeActionState.OnEnter, this.OnEnterWarCry);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        mData = GetData() as LavaGladiatorData;

        // The first war cry only comes after a full cooldown, 20 seconds by default.
        m_WarCryCountdown = mData.m_WarCryCooldown;
	    m_EnemiesInRange = new List<EnemyController>();
    }

    private void UpdateCooldowns()
    {
        m_WarCryCountdown -= Time.deltaTime;
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        UpdateCooldowns();
        if (mTarget == null)
        {
            return;
        }

        float distance = Vector3.Distance(transform.position, mTarget.transform.position);

        // The war cry outranks the attack. For example, a countdown of -0.01 at distance 2 still
        // picks WARCRY.
        if (m_WarCryCountdown <= 0)
        {
            ChangeState(LAVA_GLADIATOR_STATE.WARCRY);
        }
        else if (distance <= MELEE_RANGE)
        {
            ChangeState(LAVA_GLADIATOR_STATE.ATTACK);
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
        if (mTarget == null)
        {
            ChangeState(ENEMY_STATE.IDLE);
            return;
        }
        LookAtTarget();

        float distance = Vector3.Distance(transform.position, mTarget.transform.position);

        // Returns to idle rather than switching directly, so idle's priority order decides between
        // the war cry and the attack.
        if (distance <= MELEE_RANGE || m_WarCryCountdown <= 0)
        {
            ChangeState(ENEMY_STATE.IDLE);
        }
        else
        {
            MoveTowards(mTarget.transform.position, false, true);
        }
    }

    protected void OnEnterAttack()
    {
        // Both weapon trails are lit for the length of the ATTACK state and turned off again in
        // OnExitAttack.
        LookAtTarget();
        (VisualReference as LavaGladiatorVisualReference).m_WeaponLTrail.SetActive(true);
        (VisualReference as LavaGladiatorVisualReference).m_WeaponRTrail.SetActive(true);

        mAnimator.SetTrigger("Attack");
    }

    protected void OnUpdateAttack()
    {
		// Turns toward the target while swinging and keeps the war-cry countdown running.
		RotateTowardsTarget();
		UpdateCooldowns();
    }

    protected void OnExitAttack()
    {
        (VisualReference as LavaGladiatorVisualReference).m_WeaponLTrail.SetActive(false);
        (VisualReference as LavaGladiatorVisualReference).m_WeaponRTrail.SetActive(false);
    }

    /// <summary>
    /// Applies the swing's damage to whatever the attack collision sampler reports.
    /// </summary>
    protected void OnAttackHit()
    {
        CollisionSampler attackCollisionSampler = (VisualReference as LavaGladiatorVisualReference).m_AttackCollision;

        MeleeHit(attackCollisionSampler, Damage);
    }

    public void PlayAttackSound()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1.0f, 0, 0);
    }

    protected void OnEnterWarCry()
    {
        // The cooldown restarts at the shout itself, so the next cry is measured from its start.
        m_WarCryCountdown = mData.m_WarCryCooldown;
        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform, 1.0f, 0, 0);
        mAnimator.SetTrigger("WarCry");
    }

    protected void OnWarCryShouted()
    {
        // Collects colliders on layer 16 (mask 1 << 16) within m_WarCryRange, keeping only those
        // whose object has an EnemyController. The gladiator's own collider is not excluded, so it
        // is collected too if it sits on that layer.
        Collider[] hitList = Physics.OverlapSphere(transform.position, mData.m_WarCryRange, 1 << 16);

        for (int i = 0; i < hitList.Length; i++)
        {
            EnemyController enemy = hitList[i].GetComponent<EnemyController>();

            if(enemy != null)
            {
                m_EnemiesInRange.Add(enemy);
            }
        }
        StartCoroutine("ManageFireAuras");
    }

    /// <summary>
    /// Timeline: the self aura appears at once; at 0.7 s each listed enemy gets an aura and the
    /// buffs; the self aura is pooled at 2.2 s and the allies' auras at 2.9 s; then the list is
    /// cleared. Each aura is parented to its owner to follow it. It is tested before pooling
    /// because a destroyed Unity object tests false.
    /// </summary>
    IEnumerator ManageFireAuras()
    {
        GameObject selfFireAura = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WarCryFireAura, transform.position, Vector3.zero, 0.0f, "CombatSpecific").gameObject;
        selfFireAura.transform.parent = transform;
        List<GameObject> alliesFireAuraList = new List<GameObject>();
        yield return new WaitForSeconds(CRY_TIME_TO_REACH_ENEMIES);
        for(int i = 0; i < m_EnemiesInRange.Count; i++)
        {
            GameObject addedAura = MonoSingleton<FXManager>.Instance.PlayFX(mData.m_WarCryFireAura, 
                m_EnemiesInRange[i].gameObject.transform.position, Vector3.zero, 0.0f, "CombatSpecific").gameObject;
            alliesFireAuraList.Add(addedAura);
            addedAura.transform.parent = m_EnemiesInRange[i].transform;
            AddWarCryEffect(m_EnemiesInRange[i]);
        }
        yield return new WaitForSeconds(1.5f);
        if (selfFireAura)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(selfFireAura, "CombatSpecific");
        }
        yield return new WaitForSeconds(CRY_TIME_TO_REACH_ENEMIES);
        for(int i = 0; i < alliesFireAuraList.Count; i++)
        {
            if (alliesFireAuraList[i])
            {
                MonoSingleton<FXManager>.Instance.AddToPool(alliesFireAuraList[i], "CombatSpecific");
            }
        }
        m_EnemiesInRange.Clear();
    }

    /// <summary>
    /// Adds two timed status effects, a damage-dealt modifier and a melee-hit visual. Each one is
    /// configured only if AddStatusEffect returned a non-null effect. Both last m_WarCryDuration.
    /// </summary>
    private void AddWarCryEffect(EnemyController aEnemy)
    {
        DamageDealtModifier statusEffect = aEnemy.AddStatusEffect<DamageDealtModifier>(false);
        if (statusEffect != null)
        {
            DamageDealtModifierEffectData damageDealtData = new DamageDealtModifierEffectData();
            damageDealtData.DamageMultiplier = mData.m_WarCryDamageMultiplier;
            damageDealtData.m_Duration = mData.m_WarCryDuration;
            damageDealtData.m_StatusClass = typeof(CriticalModifierEffect);
            damageDealtData.m_FX = mData.m_WarCrySpinningAura;
            damageDealtData.m_pool = "CombatSpecific";

            statusEffect.Init(damageDealtData);
        }

        MeleeHitVisualModifier meleeHitVisualModifierEffect = aEnemy.AddStatusEffect<MeleeHitVisualModifier>(false);
        if (meleeHitVisualModifierEffect != null)
        {
            MeleeHitVisualModifierEffectData meleeHitVisualData = new MeleeHitVisualModifierEffectData();
            meleeHitVisualData.VisualFX = mData.m_WarCryImpact;
            meleeHitVisualData.PoolName = "CombatSpecific";
            meleeHitVisualData.m_Duration = mData.m_WarCryDuration;
            meleeHitVisualData.m_StatusClass = typeof(MeleeHitVisualModifier);

            meleeHitVisualModifierEffect.Init(meleeHitVisualData);
        }
    }

    /// <summary>
    /// Caps turning at m_AttackMaxAngularSpeed degrees per second. With the default 20 at 60 frames
    /// per second, it turns about 0.33 degrees per frame.
    /// </summary>
    private void RotateTowardsTarget()
    {
        if(mTarget != null)
        {
            Quaternion targetRotation = Quaternion.LookRotation(mTarget.transform.position - transform.position);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, mData.m_AttackMaxAngularSpeed * Time.deltaTime);
        }
    }

	public override void CancelAllAtacks ()
	{

	}
}
