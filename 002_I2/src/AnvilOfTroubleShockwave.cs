/*
 * Applies the anvil's red shockwave. InitShockwave stores the data, caster and impact point, then
 * at once hits every enemy found within m_ExplosionRadius of this object's position. Each hit
 * enemy gets a flattened direction measured from the impact point.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnvilOfTroubleShockwave : MonoBehaviour {
    public GameObject m_AnvilGO;
    private EnemyController m_Enemy;
    private Vector3 m_ExplosionPos;
    private KnightController m_Caster;
    private AnvilOfTroubleData m_PowerData;

    public void InitShockwave(Vector3 a_Position, AnvilOfTroubleData a_PowerData, KnightController a_Caster) {
        m_PowerData = a_PowerData;
        m_ExplosionPos = a_Position;
        m_Caster = a_Caster;
        DamageEnemiesShockwave();
    }

    private void DamageEnemiesShockwave () {
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_PowerData.m_ExplosionRadius, null, 65536);

        for (int i = enemies.Count - 1; i >= 0 ; i--) {
            
            // m_Enemy is a field that holds the current target, because ShockwaveHit reads it
            // rather than taking it as a parameter.
            m_Enemy = enemies[i].GetComponent<EnemyController>();
            
            if (m_Enemy != null) {
                
                Vector3 dir = m_Enemy.transform.position - m_ExplosionPos;
                // Zeroing y keeps the direction horizontal before it is normalized.
                dir.y = 0f;
                dir.Normalize();

                ShockwaveHit(dir);
            }
        }
    }

    private void ShockwaveHit( Vector3 a_Dir ) {
        // Damage comes from the flat base plus the shockwave AP modifier for the red color, and is
        // dealt at MIN hit strength with the caster as hitter.
        HitData _data = new HitData(PowerUtil.GetDamage(m_PowerData.m_FlatBaseDamage, m_PowerData.m_ShockwaveAPModifier, EPowerColor.RED), m_Caster, EPowerColor.RED );
        _data.HitStrength = EHitStrength.MIN;
        m_Enemy.ReceiveHit( _data );
    }
}
