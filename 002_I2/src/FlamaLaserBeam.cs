/*
 * Laser strike placed by Init. Init puts the base at the given position, resets the tip and starts
 * two coroutines. TraceLaser moves the tip along the object's forward at the beam speed until 4
 * units are covered, then hides the LineRenderer. DelayHit waits the hit delay, then enables the
 * CollisionSampler and subscribes. From then on every collision start damages the touched
 * HitableObject. OnEnterPool undoes that subscription, while OnExitPool does nothing, so damage
 * only becomes possible once the delay ends.
 */
using UnityEngine;
using FrimaEngine;
using System;
using System.Collections;

public class FlamaLaserBeam : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
    public CollisionSampler m_CollisionSampler;

    CharacterController m_Thrower;
    int m_Damage;
    public GameObject m_Base;
    public GameObject m_Tip;
    public LineRenderer m_Laser;

    Vector3 m_BasePosition;
    float m_LineLength;
    float m_BeamSpeed;
    float m_HitDelay;

    public event Action<GameObject> OnDisabled;

    public void Init(CharacterController aThrower, int aDamage, Vector3 aBasePosition, float aBeamSpeed, float aHitDelay)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        m_BasePosition = aBasePosition;
        // Fixed trace length; at a beam speed of 4 the trace takes 1 second.
        m_LineLength = 4f;
        m_BeamSpeed = aBeamSpeed;
        m_HitDelay = aHitDelay;
        m_Base.transform.position = m_BasePosition;
        // The tip starts at its parent's origin before being moved in world space.
        m_Tip.transform.localPosition = Vector3.zero;

        StartCoroutine(TraceLaser());
        StartCoroutine(DelayHit());

        m_Laser.enabled = true;
    }

    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
    }

    /// <summary>
    /// Empty because the sampler is turned on by DelayHit, not when leaving the pool.
    /// </summary>
    public void OnExitPool() { }

    void OnCollisionStart(GameObject aOther) { OnHit(aOther.GetComponent<Collider>()); }

    void OnHit(Collider aOther)
    {
        HitableObject ho = aOther.GetComponent<HitableObject>();
        if (ho != null)
        {
            ho.ReceiveHit(new HitData(m_Damage, m_Thrower, EPowerColor.NONE));
        }
    }
    public void Kill() { MonoSingleton<FXManager>.Instance.AddToPool(gameObject, "CombatSpecific"); }

    IEnumerator TraceLaser()
    {
        float dist = 0;
        while (dist < m_LineLength)
        {
            float delta = m_BeamSpeed * Time.deltaTime;
            // Moves along this object's forward, not the tip's own.
            m_Tip.transform.position += delta * transform.forward;
            dist += delta;
            yield return null;
        }

        m_Laser.enabled = false;
    }

    IEnumerator DelayHit()
    {
        yield return new WaitForSeconds(m_HitDelay);
        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }
}
