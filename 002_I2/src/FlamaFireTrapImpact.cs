/*
 * Trap left on the ground by a FlamaFiretrap. Init stores the thrower, damage and fire column
 * effect, then starts a timer. The first collision, or the end of the delay, runs OnHit. OnHit
 * raycasts down to the ground and spawns the fire column effect there. It then hands the thrower
 * and damage to that effect's FlamaFireHammer, plays a sound and returns the trap to the pool. The
 * trap deals no damage itself; the spawned hammer does.
 */
using UnityEngine;
using FrimaEngine;
using System;
using System.Collections;

public class FlamaFireTrapImpact : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
    public CollisionSampler m_CollisionSampler;

    CharacterController m_Thrower;
    float m_AutoExplodeDelay;
    int m_Damage;



    RData m_FireColumnRData;
    
    public event Action<GameObject> OnDisabled;

    public void Init(CharacterController aThrower, int aDamage, float aAutoExplodeDelay, RData aFireColumnRData)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_AutoExplodeDelay = aAutoExplodeDelay;
        m_FireColumnRData = aFireColumnRData;
        // Each Init call starts another timer coroutine.
        StartCoroutine(WaitAutoExplode());
    }

    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool()
    {
        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    void OnCollisionStart(GameObject aOther) { OnHit(aOther.GetComponent<Collider>()); }

    void OnHit(Collider aOther)
    {
        StopCoroutine(WaitAutoExplode());
        CreateFireHammer();
        Kill();
    }

    IEnumerator WaitAutoExplode()
    {
        yield return new WaitForSeconds(m_AutoExplodeDelay);
        // The collider argument is not used by OnHit, so null is passed.
        OnHit(null);
    }

    void CreateFireHammer()
    {
        // The ray starts one unit above the trap so that ground level with the trap is still
        // found.
        Ray downRay = new Ray(transform.position + Vector3.up, -Vector3.up);
        RaycastHit hit;

        // With no GROUND collider below, no column or sound is created, but OnHit still returns
        // the trap to the pool.
        if (Physics.Raycast(downRay, out hit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 firePos = hit.point;
            GameObject fireColumnFx = MonoSingleton<FXManager>.Instance.PlayFX(m_FireColumnRData, firePos, Vector3.forward, 5f, "CombatSpecific").gameObject;
            FlamaFireHammer fireHammer = fireColumnFx.GetComponent<FlamaFireHammer>();
            // Init is needed so the column knows who dealt the damage and how much.
            fireHammer.Init(m_Thrower, m_Damage);

            MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireTrap_Explode_SFX", fireColumnFx.transform, 1f, 0);
        }
    }

    public void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }

}
