/*
 * A pooled lobbed projectile: Init gives it a ballistic velocity toward a point and arms its
 * collider after one second. On hitting ground or a knight, it damages that knight, plays an
 * explosion, spawns enemies and returns itself to the pool.
 */
using UnityEngine;
using FrimaEngine;

public class CatapultProjectile : MonoBehaviour, IPoolableObject
{
    private int m_Damage;

    public virtual void OnEnterPool()
    {
        // The coroutine is stopped by name because it was started by name, so a pooled projectile
        // cannot re-enable its collider later.
        StopCoroutine("WaitAndActivateCollider");
    }
    public virtual void OnExitPool()
    {
        // Each use starts unarmed, and Init's coroutine enables the collider.
        GetComponent<Collider>().enabled = false;
    }

    System.Collections.IEnumerator WaitAndActivateCollider()
    {
        yield return new WaitForSeconds(1.0f);
        GetComponent<Collider>().enabled = true;
    }

    public void Init(Vector3 aTarget, int aDamage)
    {
        m_Damage = aDamage;

        GetComponent<Rigidbody>().velocity = GetComponent<TrajectoryPrediction>().BallisticVel(aTarget, transform.position, 8.0f);

        StartCoroutine("WaitAndActivateCollider");
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!gameObject.activeInHierarchy)
            return;

        if (collision.gameObject.layer == LayerConstants.GROUND
            || (collision.gameObject.layer == LayerConstants.KNIGHT))
        {
          

            if(collision.gameObject.GetComponentInChildren<KnightController>() != null)
				collision.gameObject.GetComponentInChildren<KnightController>().ReceiveHit(new HitData(m_Damage, null, EPowerColor.NONE));
            
            AudioManager.Instance.PlaySound("BeastMasterVehicle_Explode_SFX");

            FXManager.Instance.PlayFX(EFX.DYNAMITE_EXPLOSION, transform.position, Vector3.zero, 3.0f, "CombatSpecific", -1);
            GetComponent<RandomEnemySpawner>().SpawnEnemies();
            FXManager.Instance.AddToPool(transform.gameObject, "CombatSpecific");
        }
    }
}
