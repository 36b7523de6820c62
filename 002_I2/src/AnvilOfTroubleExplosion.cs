/*
 * Applies the anvil's explosion damage. InitExplosion stores the data, position and caster, then
 * at once hits every character in the explosion radius that has an EnemyController with a strong
 * red hit.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnvilOfTroubleExplosion : MonoBehaviour
{
    public GameObject   m_HammerGO  = null;

    private EnemyController m_Enemy = null;

    private Vector3 m_ExplosionPos;

    private KnightController m_Caster = null;

    private AnvilOfTroubleData m_PowerData = null;

    public void InitExplosion(
            Vector3 a_Position,
            AnvilOfTroubleData a_PowerData,
            KnightController a_Caster)
    {
        m_PowerData = a_PowerData;
        m_ExplosionPos = a_Position;
        m_Caster = a_Caster;

        DamageEnemiesExplosion();
    }

    private void DamageEnemiesExplosion()
    {
        // Range is measured from this object's position, not from the passed a_Position.
        List<CharacterController> lEnemies =
                CombatEnemyUtil.GetEnemiesInRange(
                        transform.position,
                        m_PowerData.m_ExplosionRadius);

        // Characters without an EnemyController are skipped.
        for (int i = lEnemies.Count - 1; i >= 0; --i)
        {
            // ExplosionHit reads the enemy from this field, so the field must be set right before
            // each call.
            m_Enemy = lEnemies[i].GetComponent<EnemyController>();
            if (m_Enemy != null)
            {
                Vector3 dir = m_Enemy.transform.position - m_ExplosionPos;
                dir.y = 0;
                dir.Normalize();

                ExplosionHit(dir);
            }
        }
    }

    private void ExplosionHit(Vector3 a_Dir)
    {
        HitData lHitData = new HitData(
                PowerUtil.GetDamage(
                        m_PowerData.m_FlatBaseDamage,
                        m_PowerData.m_ExplosionAPModifier,
                        EPowerColor.RED),
                m_Caster,
                EPowerColor.RED);
        // Marks the hit as strong; the damage itself is the same for every enemy in range.
        lHitData.HitStrength = EHitStrength.STRONG;

        m_Enemy.ReceiveHit(lHitData);
    }
}
