/*
 * Damaging shield volume. While the object is out of the pool, each collision start hits the
 * touched HitableObject with the damage and thrower from Init. The handler is added on leaving the
 * pool and removed on entering it, so a reused shield never stacks handlers.
 */
using UnityEngine;
using FrimaEngine;
using System;

public class FlamaShield : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
    public CollisionSampler m_CollisionSampler;

	CharacterController m_Thrower;
    int m_Damage;
	public event Action<GameObject> OnDisabled;

    public void Init(CharacterController aThrower, int aDamage)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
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

    /// <summary>
    /// Takes the Collider of the touched object so OnHit can look up its HitableObject.
    /// </summary>
    void OnCollisionStart(GameObject aOther) { OnHit(aOther.GetComponent<Collider>()); }

    void OnHit(Collider aOther)
    {
        HitableObject ho = aOther.GetComponent<HitableObject>();
        if(ho != null)
        {
            ho.ReceiveHit(new HitData(m_Damage, m_Thrower, EPowerColor.NONE));
        }
    }

    public void Kill()
    {
        MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific");
    }

}
