/*
 * A pooled hit-zone object for the lure power. It places its body and attack parts, then runs a
 * timed bite check and a timed disappear on request. Spawn stores the data and positions the
 * parts. PlayAttackAnim triggers the bite, then after m_DetectInterval raises OnCollisionDetected
 * with the enemies within m_HitDistanceNeeded of m_Target. Disappear stops the zone's particles,
 * raises OnDisapearSplash after m_WaitingBeforeSplash, then hides the attack part. Entering or
 * leaving the pool hides the attack part, and entering also stops both coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class DazzlingLureHitzone : MonoBehaviour, IPoolableObject
{
    public GameObject m_Body;
    public GameObject m_HitzoneFx;
    public GameObject m_Attack;
    public Animator m_AttackAnimator;
    public Transform m_Target;

    /// <summary>
    /// These strings must match the coroutine method names, because coroutines are started and
    /// stopped by name.
    /// </summary>
    private const string BITE_TRIGGER_ID = "Bite";
    private const string DETECT_COLLISION_ID = "DetectCollision";
    private const string DO_DISAPPEAR_ID = "DoDisappear";

    private DazzlingLureData m_TypedData;

    public event Action<List<CharacterController>> OnCollisionDetected;
    public event Action OnDisapearSplash;

    public void Spawn(Vector3 aSpawnPosition, Vector3 aSpawnFrom, DazzlingLureData a_TypedData)
    {
        m_TypedData = a_TypedData;

        // The root sits at the caster's ground point while the body sits at the chosen spawn
        // point.
        transform.position = aSpawnFrom;
        m_Body.transform.position = aSpawnPosition;

        Vector3 attackPos = aSpawnPosition;
        // The attack part moves onto the body's x and z but keeps its own height.
        attackPos.y = m_Attack.transform.position.y;
        m_Attack.transform.position = attackPos;
        m_Attack.SetActive(true);
    }

    public void PlayAttackAnim()
    {
        m_AttackAnimator.SetTrigger(BITE_TRIGGER_ID);
        StopCoroutine(DETECT_COLLISION_ID);
        // A new bite cancels a pending detection, so only one check is ever in flight.
        StartCoroutine(DETECT_COLLISION_ID);
    }

    private IEnumerator DetectCollision()
    {
        float time = 0f;

        while (time < m_TypedData.m_DetectInterval)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        if (OnCollisionDetected != null)
        {
            // Targets are gathered once, at the end of the wait, around m_Target, not around the
            // body.
            OnCollisionDetected(CombatEnemyUtil.GetEnemiesInRange(m_Target.position, m_TypedData.m_HitDistanceNeeded));
        }
    }

    public void Disappear()
    {
        FrimaEngine.MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_HitzoneFx);

        StopCoroutine(DO_DISAPPEAR_ID);
        StartCoroutine(DO_DISAPPEAR_ID);
    }

    private IEnumerator DoDisappear()
    {
        float time = 0f;

        while (time < m_TypedData.m_WaitingBeforeSplash)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        if (OnDisapearSplash != null)
        {
            OnDisapearSplash();
        }

        // time is not reset here, so this wait counts from the start of the disappear. With 0.75
        // and 1, the attack hides 0.25 s after the splash.
        while (time < m_TypedData.m_AttackDisappearWaitingTime)
        {
            time += Time.deltaTime;
            yield return 0;
        }

        m_Attack.SetActive(false);
    }

    public void OnEnterPool()
    {
        SetDefaultValue();
        // Stops the coroutines so that a pooled instance raises no late events.
        StopCoroutine(DO_DISAPPEAR_ID);
        StopCoroutine(DETECT_COLLISION_ID);
    }

    public void OnExitPool()
    {
        SetDefaultValue();
    }

    private void SetDefaultValue()
    {
        m_Attack.SetActive(false);
    }
}
