/*
 * A dropped boil stays inert for m_ElementSpawnDuration after PlayActivate. After that it enables
 * its collider and sampler and raises OnDetectEnemy once, on its first collision or on
 * ForceExplosion. Init must come first because PlayActivate and DoActivate read the data.
 */
using System.Collections;
using System;
using FrimaEngine;
using UnityEngine;

public class BadBoilsElement : UnityBehaviour, IPoolableObject
{
    private const string DO_ACTIVATE_ID = "DoActivate";

    public CollisionSampler m_CollisionSampler;
    public SphereCollider m_Collider;

    private GameObject m_ElementFX;
    private BadBoilsData m_TypedData;

    public event Action<BadBoilsElement> OnDetectEnemy;

    public void Init(BadBoilsData a_TypedData)
    {
        m_TypedData = a_TypedData;
    }

    public void PlayActivate()
    {
        m_ElementFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_ElementFx, gameObject.transform.position, Vector3.forward, 0f, "Power").gameObject;
        // The coroutine is stopped first, so a second activation restarts the inert timer instead
        // of running two timers.
        StopCoroutine(DO_ACTIVATE_ID);
        StartCoroutine(DO_ACTIVATE_ID);
    }

    private IEnumerator DoActivate()
    {
        m_Collider.enabled = false;
        float l_Time = 0f;
        while (l_Time < m_TypedData.m_ElementSpawnDuration)
        {
            l_Time += Time.deltaTime;
            yield return 0;
        }

        m_CollisionSampler.enabled = true;
        m_Collider.enabled = true;
        // The handler is attached only after the delay, so collisions during the spawn time are
        // ignored.
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    public void OnEnterPool()
    {
        m_Collider.enabled = false;
        m_CollisionSampler.enabled = false;
    }

    public void OnExitPool()
    {
        m_Collider.enabled = false;
        m_CollisionSampler.enabled = false;
    }

    private void OnCollisionStart(GameObject a_Collider)
    {
        // The handler is removed first so that a boil fires at most once. Because the sampler is
        // disabled until activation ends and again after firing, a forced call before activation
        // or a second call does nothing.
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;

        if (m_CollisionSampler.enabled == false)
        {
            return;
        }

        MonoSingleton<FXManager>.Instance.AddToPool(m_ElementFX, "Power");
        m_ElementFX = null;

        m_CollisionSampler.enabled = false;

        if (OnDetectEnemy != null)
        {
            OnDetectEnemy(this);
        }
    }

    /// <summary>
    /// The element effect is pooled here only if detection has not already pooled it and cleared
    /// the field.
    /// </summary>
    public void PoolAll()
    {
        if (m_ElementFX != null)
        {
            MonoSingleton<FXManager>.Instance.AddToPool(m_ElementFX, "Power");
        }
    }

    public void StopAll()
    {
        StopCoroutine(DO_ACTIVATE_ID);
    }

    public void ForceExplosion()
    {
        OnCollisionStart(null);
    }
}
