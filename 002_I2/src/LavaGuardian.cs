/*
 * Drives a melee enemy with a regular strike and a Shatter Strike blast, each on its own cooldown.
 * Idle tries the Shatter Strike first and the strike second, and otherwise walks toward a target
 * beyond 3 units. Both cooldowns reset when their state is chosen and tick only in IDLE and
 * MOVING. OnStrike and OnShatterStrikeHit are not called in this class; they apply the damage. The
 * blast hits knights on layer 15 within m_ShatterStrikeRange.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class LavaGuardian : EnemyController
{
    public const string ATTACK_SOUND = "LavaGuardian_Attack_SFX";
    public const string SPECIAL_SOUND = "LavaGuardian_SpecialAttack_SFX";
    public const string SPECIAL_HIT = "LavaGuardian_Shatter_SFX";

    /// <summary>
    /// Seconds between the Shatter Strike hit and the explosion FX played by KillShatter.
    /// </summary>
    private const float ATTACK_WAIT_DELAY = 0.5f;
    private const float MELEE_RANGE = 3f;

    public enum LAVA_GUARDIAN_STATE
    {
        ATTACK = 9,
        SHATTER_STRIKE
    }

	GameObject        m_ShatterStrikeFXGO;
	GameObject        m_ShatterStrikeExplosionGO;

    LavaGuardianData m_Data;
    LavaGuardianVisualReference m_VisualReference;
    float m_AttackCountdown;
    float m_ShatterStrikeCountdown;
    /// <summary>
    /// Blast damage per knight, fixed at 50 by InitEnemyStats.
    /// </summary>
    int m_ShatterDamage;

    protected override void InitStateMachine()
    {
        mStateMachine.AddState(LAVA_GUARDIAN_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, this.OnEnterAttack);
        mStateMachine.AddState(LAVA_GUARDIAN_STATE.SHATTER_STRIKE, StateMachineGame.TypeActionState.OnEnter, this.OnEnterShatterStrike);

        base.InitStateMachine();
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        m_Data = GetData() as LavaGuardianData;

        m_AttackCountdown = m_Data.m_AttackCooldown;
        m_ShatterStrikeCountdown = m_Data.m_ShatterStrikeCooldown;
        m_VisualReference = VisualReference as LavaGuardianVisualReference;
        // Glow and trail start hidden and are lit only while an attack is in progress.
        m_VisualReference.m_WeaponGlow.SetActive(false);
        m_VisualReference.m_WeaponTrail.SetActive(false);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        UpdateCooldowns();
        LookAtTarget();

        if (mTarget == null)
        {
            return;
        }
        
        if(CanShatterStrike())
        {
            ChangeState(LAVA_GUARDIAN_STATE.SHATTER_STRIKE);
            // The countdown is reset right after the switch, so the next blast waits a full
            // m_ShatterStrikeCooldown.
            m_ShatterStrikeCountdown = m_Data.m_ShatterStrikeCooldown;
        }
        else if (CanStartAttack())
        {
            ChangeState(LAVA_GUARDIAN_STATE.ATTACK);
            m_AttackCountdown = m_Data.m_AttackCooldown;
        }
        else
        {
            float distance = Vector3.Distance(transform.position, mTarget.transform.position);
            // With no attack ready the guardian waits in place while in range. For example, at
            // distance 2.5 it stays idle, and at 4 it starts moving.
            if (distance > MELEE_RANGE)
            {
                ChangeState(ENEMY_STATE.MOVING);
            }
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

        // CanStartAttack already requires distance below MELEE_RANGE, so this test comes down to
        // being within 3 units.
        if (CanStartAttack() || distance < MELEE_RANGE)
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
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ATTACK_SOUND, transform, 1.0f, 500.0f, 1.0f);

        m_VisualReference.m_WeaponTrail.SetActive(true);
        mAnimator.SetTrigger("StartAttack");

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Attack_SFX", transform, 1.0f, 0, 0);
    }
	/// <summary>
	/// Hides the trail, plays an impact FX on each knight in the sampler facing away from the
	/// guardian, then applies damage through MeleeHit.
	/// </summary>
	protected void OnStrike()
	{
		m_VisualReference.m_WeaponTrail.SetActive(false);

		CollisionSampler attackCollisionSampler = m_VisualReference.m_AttackCollider;

        List<GameObject> collisionList = attackCollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);

        foreach (GameObject knightGO in collisionList)
        {
            Vector3 knockbackDir = knightGO.transform.position - transform.position;
            MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_NORMAL_IMPACT, knightGO.transform.position, knockbackDir, 1.0f, "CombatSpecific");
        }

		MeleeHit(attackCollisionSampler, Damage);
	}

    protected void OnEnterShatterStrike()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SPECIAL_SOUND, transform, 1.0f, 500.0f, 1.0f);

        m_VisualReference.m_WeaponGlow.SetActive(true);
        m_VisualReference.m_WeaponTrail.SetActive(true);
        mAnimator.SetTrigger("StartShatterStrike");

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_SpecialAttack_SFX", transform, 1.0f, 0, 0);
    }

    /// <summary>
    /// Resolves the blast: sound, glow and trail off, two FX, the delayed explosion, then damage
    /// and knockback.
    /// </summary>
    protected void OnShatterStrikeHit()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SPECIAL_HIT, transform, 1.0f, 500.0f, 1.0f);

        m_VisualReference.m_WeaponGlow.SetActive(false);
        m_VisualReference.m_WeaponTrail.SetActive(false);

		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HitShatterStrikeFX, transform.position, Vector3.zero, 0.5f, "CombatSpecific");

        MonoSingleton<FXManager>.Instance.PlayFX(EFX.LAVA_SOLDIER_NORMAL_IMPACT, transform.position, Vector3.zero, 1.0f, "CombatSpecific");

		StartCoroutine ("KillShatter");

        // Mask 1 << 16 would be layer 16; this uses 1 << 15, so only colliders on layer 15 are
        // tested. Of those, only objects with a KnightController are hit. Knockback points away
        // from the guardian; a knight at the exact centre gets a zero direction.
        Collider[] colliders = Physics.OverlapSphere(transform.position, m_Data.m_ShatterStrikeRange, 1 << 15);
        for (int i = 0; i < colliders.Length; i++)
        {
            KnightController knight = colliders[i].GetComponent<KnightController>();
            if (knight != null)
            {
                knight.ReceiveHit(new HitData(m_ShatterDamage, this, EPowerColor.NONE));
                Vector3 knockbackDir = knight.transform.position - transform.position;
                knight.KnockBack(knockbackDir.normalized, m_Data.m_ShatterStrikeKnockback);
            }
        }
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // Runs after the base stats, so the blast damage is always 50.
        m_ShatterDamage = 50;
    }

    private void UpdateCooldowns()
    {
        m_AttackCountdown -= Time.deltaTime;
        m_ShatterStrikeCountdown -= Time.deltaTime;
    }

    /// <summary>
    /// True only when the attack cooldown has run out and the target is closer than 3 units.
    /// </summary>
    private bool CanStartAttack()
    {
        if (m_AttackCountdown > 0)
        {
            return false;
        }
        return Vector3.Distance(transform.position, mTarget.transform.position) < MELEE_RANGE;
    }

    /// <summary>
    /// Starts the blast only within 80% of its radius. For example, a radius of 5 needs the target
    /// within 4.
    /// </summary>
    private bool CanShatterStrike()
    {
        if (m_ShatterStrikeCountdown > 0)
        {
            return false;
        }
        return Vector3.Distance(transform.position, mTarget.transform.position) < m_Data.m_ShatterStrikeRange * 0.8f;
    }

	/// <summary>
	/// Plays the explosion FX half a second after the blast, at the guardian's position at that
	/// moment.
	/// </summary>
	IEnumerator KillShatter()
	{
		yield return new WaitForSeconds(ATTACK_WAIT_DELAY);

		MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ExplosionShatterFX, transform.position, Vector3.zero, 0.5f, "CombatSpecific");
	}

	public override void CancelAllAtacks ()
	{

	}
}
