/*
 * Area collider for Gaze of the Gorgon. Entering and leaving the pool both turn collision off, so
 * a hitzone taken from the pool stays inert until Init enables the collider and its sampler
 * together.
 */
using UnityEngine;
using FrimaEngine;

public class GazeOfTheGorgonHitzone : UnityBehaviour, IPoolableObject
{
    public Collider m_Collider;
    public CollisionSampler m_CollisionSampler;

    public void Init()
    {
        CollisionEnabled(true);
    }

    public void OnEnterPool()
    {
        CollisionEnabled(false);
    }

    public void OnExitPool()
    {
        CollisionEnabled(false);
    }

    private void CollisionEnabled(bool a_IsCollisionEnabled)
    {
        m_CollisionSampler.enabled = a_IsCollisionEnabled;
        m_Collider.enabled = a_IsCollisionEnabled;
    }
}
