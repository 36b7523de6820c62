/*
 * Applies the damage of a hammer bomb explosion. Init stores the thrower and damage and starts
 * Impact. One frame later, Impact queries the collision sampler for knight-layer objects only and
 * hits each one that has a HitableObject, once. Kill returns the object to the FX pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class FlamaUltimateHammerBombImpact : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
    public CollisionSampler m_CollisionSampler;

    public event System.Action<GameObject> OnDisabled; 

    private CharacterController m_Thrower;
    private int m_Damage;
    public SphereCollider m_Collider;

    // ================================================= API
    public void Init(CharacterController aThrower, int aDamage)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        StartCoroutine(Impact());
    }

    // ================================================= IPoolableObject
    public void OnEnterPool()
    {
    }

    public void OnExitPool()
    { }

    private IEnumerator Impact()
    {
        // Waits one frame after Init before reading collisions.
        yield return null;

        List<GameObject> collisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT); // Get only knight

        for (int i = 0; i < collisionList.Count; i++)
            OnHit(collisionList[i]);
    }

    private void OnHit(GameObject aOther)
    {
        HitableObject tMessageHit = aOther.GetComponent<HitableObject>();

        if (tMessageHit != null)
        {
            int tDamage = Mathf.RoundToInt(m_Damage);
            tMessageHit.ReceiveHit(new HitData(tDamage, m_Thrower, EPowerColor.NONE));
        }
    }

    // ================================================= FUNCTIONS
    public void Kill()
    {
        FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }

}
