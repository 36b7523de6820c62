/*
 * Deals a single delayed hammer strike. Init stores the thrower and damage and starts DelayedHit,
 * which waits, enables the collision sampler and hits every object already overlapping. From then
 * on, each new collision reported by the sampler is hit too, with the same damage for every
 * HitableObject. OnExitPool keeps the sampler off until the delay ends, and OnEnterPool disables
 * it and unsubscribes so a reused hammer does not gain a second handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class FlamaUltimateHammer : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
    public CollisionSampler m_CollisionSampler;

    public event System.Action<GameObject> OnDisabled;

    private CharacterController m_Thrower;
    private int m_Damage;

    // ================================================= API
    public void Init(CharacterController aThrower, int aDamage, float aHitDelay)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        StartCoroutine(DelayedHit(aHitDelay));
    }

    // ================================================= Pool
    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    public void OnExitPool() 
    {
        m_CollisionSampler.enabled = false;
    }

    // ================================================= Collision
    void OnCollisionStart(GameObject aOther)
    {
        OnHit(aOther.GetComponent<Collider>());
    }

    IEnumerator DelayedHit(float aHitDelay)
    {
        yield return new WaitForSeconds(aHitDelay);

        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;

        List<GameObject> hitGameObject = m_CollisionSampler.GetCollisions((int)m_CollisionSampler.m_LayerMask);

        for (int i = 0; i < hitGameObject.Count; i++)
            OnHit(hitGameObject[i]);
    }

    /// <summary>
    /// Forwards a collider to the GameObject overload.
    /// </summary>
    void OnHit(Collider aOther)
    {
        OnHit(aOther.gameObject);
    }

    void OnHit(GameObject aOther)
    {
        HitableObject tMessageHit = aOther.GetComponent<HitableObject>();

        if (tMessageHit != null)
        {
            tMessageHit.ReceiveHit(new HitData(m_Damage, m_Thrower, EPowerColor.NONE));
        }
    }
}
