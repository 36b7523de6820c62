/*
 * Drives a spawned plant that bites nearby enemies. Init caches the data and animator and starts a
 * loop. The loop waits m_DelayBeforeFirstAttack, then every m_AttackCooldown picks the closest
 * enemy within m_BiteRange, faces it and fires the Attack trigger. Damage lands later in Hit,
 * called from OnAttackAnimEnd, and reaches every enemy within m_AttackAoe of the target. Update
 * keeps the plant turned toward the current target.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using FrimaEngine;

public class PowerPlantPlant : MonoBehaviour {
    private const string IDLE_ANIM = "Plant_Idle";
    private const string BITE_ANIM = "Plant_Bite";

    private PowerPlantData m_Data;
    private Animator m_Animatior;

    private CharacterController m_Target;

	public void Init(PowerPlantData aData)
    {
        m_Data = aData;

        m_Animatior = GetComponent<Animator>();

        StartCoroutine(AttackEnemyInRange());
	}

	void Update()
    {
        if(m_Target != null)
        {
            // Update rotation over time to focus the target
            transform.LookAt(m_Target.transform);
        }
	}

    void Attack()
    {
        GetTarget();

        if(m_Target != null)
        {
            transform.LookAt(m_Target.transform);
            m_Animatior.SetTrigger("Attack"); // Anim hit on Event
        }
    }

    void GetTarget()
    {
        // Null when no enemy is in range, in which case Attack does nothing until the next
        // cooldown.
        m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_BiteRange);
    }

    private Vector3 GetTargetDirection()
    {
        return transform.position - m_Target.transform.position;
    }

    void Hit()
    {
        // Damage is computed when the bite lands, always using the yellow power color.
        var hit = new HitData(PowerUtil.GetDamage(m_Data.m_FlatBaseDmg, m_Data.m_AttackPowerPercent, EPowerColor.YELLOW), m_Data.m_Caster, EPowerColor.YELLOW);

        if(m_Target != null)
        {
            List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(m_Target.transform.position, m_Data.m_AttackAoe);

            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_HitSound, m_Target.transform, 1.0f, 500f, 1.0f);
            MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_PlantHitFX, m_Target.transform.position, Vector3.zero, 2.0f, "Power", 1.0f);

            foreach(CharacterController target in enemiesInRange)
            {
                target.ReceiveHit(hit);
            }
        }
    }

    IEnumerator AttackEnemyInRange()
    {
        yield return new WaitForSeconds(m_Data.m_DelayBeforeFirstAttack);

        // The loop has no exit of its own and ends only when Unity stops the coroutine, for
        // example when the plant's GameObject is disabled or destroyed.
        while(true)
        {
            Attack();

            yield return new WaitForSeconds(m_Data.m_AttackCooldown);
        }
    }

    void OnAttackAnimEnd()
    {
        Hit();
    }
}
