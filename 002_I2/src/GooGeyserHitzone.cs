/*
 * Pooled geyser hitzone whose collision sampler and collider are always switched on or off
 * together. It is disabled both on entering and on leaving the pool, so GooGeyserPower must turn
 * it on explicitly.
 */
using UnityEngine;
using FrimaEngine;

public class GooGeyserHitzone : UnityBehaviour, IPoolableObject 
{
    [SerializeField]
    public CollisionSampler m_CollisionSampler;

    [SerializeField]
    public Collider m_Collider;

    #region IPoolableObject Functions
    public void OnEnterPool()
    {
        IsCollisionEnabled(false);
    }

    public void OnExitPool()
    {
        IsCollisionEnabled(false);
    }
    #endregion

    public void IsCollisionEnabled(bool a_IsCollisionEnabled)
    {
        m_CollisionSampler.enabled = a_IsCollisionEnabled;
        m_Collider.enabled = a_IsCollisionEnabled;
    }
}
