/*
 * Ground pound blast attached to the explosion FX. Explode stores a yellow HitData with the damage
 * and owner, then starts a coroutine by name. After m_ExplosionDamageDelay, the coroutine hits
 * every EnemyController within m_ExplosionRadius on the enemy layer, and stuns each one that
 * survives and is not already crowd controlled.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class GroundPoundExplosion : MonoBehaviour
{
    private HitData m_HitData;

    public GroundPoundExplosion()
    {
    }

    public void Explode(int aDamage, KnightController aOwner)
    {
        m_HitData = new HitData(aDamage, aOwner, EPowerColor.YELLOW);
        // The string must match the method name WaitAndActivateCollider.
        StartCoroutine("WaitAndActivateCollider");
    }

    private IEnumerator WaitAndActivateCollider()
    {
        GroundPoundData data = PowerUtil.GetPowerData(EPower.GROUND_POUND) as GroundPoundData;
        yield return new WaitForSeconds(data.m_ExplosionDamageDelay);
        Collider[] enemyList = Physics.OverlapSphere(transform.position, data.m_ExplosionRadius, (int)ELayerMask.ENEMY);

        foreach (Collider enemy in enemyList)
        {
            EnemyController controller = enemy.GetComponent<EnemyController>();

            if (controller == null)
                continue;

            // The same HitData instance is reused for every enemy in the sphere, with the hit FX
            // set before each hit.
            m_HitData.HitFX = FXToRDataMapper.Value[EFX.FIRE_ENEMY_RECEIVE_HIT];
            controller.ReceiveHit(m_HitData);

            if (!controller.IsDead())
            {
		        int powerVersion = ProgressionManager.PowerProgressionManager.GetProgression(EPower.GROUND_POUND).CurVersion;
		        // Clamping keeps the index inside the stun list; for example, version 3 with two
		        // entries uses index 1.
		        powerVersion = Mathf.Clamp(powerVersion, 0, (data.m_StunDuration.Count - 1));

                if (!controller.IsCrowdControlled() && !controller.IsDead())
                {
                    controller.GoStun(data.m_StunDuration[powerVersion]);
                }
            }
        }
    }
}
