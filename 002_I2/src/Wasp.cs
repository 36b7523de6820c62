/*
 * A pooled wasp projectile that hovers beside the caster's overhead point until it gets a target,
 * then flies to it and reports back. Init places the wasp and turns on its trails. With an enemy
 * it attacks at once; otherwise FollowCaster tracks the caster every frame and raises
 * OnEnemyRequest so the owner can call SetEnemy. Attack moves the wasp to the enemy over
 * m_ProjectileAttackDuration and then raises OnAttackEnemy. Coroutines are started by name, so
 * each Stop/Start pair restarts a coroutine instead of stacking a second copy.
 */
using FrimaEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wasp : UnityBehaviour, IPoolableObject
{
    /// <summary>
    /// These strings must match the coroutine method names exactly, because StartCoroutine(string)
    /// looks the method up by name.
    /// </summary>
    private const string ATTACK_ID = "Attack";
    private const string FOLLOW_CASTER_ID = "FollowCaster";

    public Action<Wasp> OnEnemyRequest;
    public Action<CharacterController, Wasp> OnAttackEnemy;

    public GameObject m_Trail;
    public GameObject m_PixelTrail;

    private CharacterController m_Caster;
    private CharacterController m_Enemy;
    private HitData m_Hit;
    private WaspMissileData m_WaspData;
    private Vector3 m_PositionOffset;


    public void Init(CharacterController a_Caster, CharacterController a_Enemy, WaspMissileData aData, Vector3 a_PositionOffset)
    {
        m_Caster = a_Caster;
        m_Enemy = a_Enemy;
        m_WaspData = aData;
        m_PositionOffset = a_PositionOffset;
        SetPosition();
        ActivateTrail(true);

        if (a_Enemy != null)
        {
            SetEnemy(a_Enemy);
        }
        else
        {
            StopCoroutine(FOLLOW_CASTER_ID);
            StartCoroutine(FOLLOW_CASTER_ID);
        }
    }

    private void SetPosition()
    {
        Vector3 l_Position = Vector3.zero;

        l_Position.x = m_Caster.VisualReference.OverheadTransform.position.x + m_PositionOffset.x;
        // Height comes from the overhead transform alone; only the x and z parts of the offset are
        // applied.
        l_Position.y = m_Caster.VisualReference.OverheadTransform.position.y;
        l_Position.z = m_Caster.VisualReference.OverheadTransform.position.z + m_PositionOffset.z;

        transform.position = l_Position;
    }

    public void SetEnemy(CharacterController a_Enemy)
    {
        StopCoroutine(FOLLOW_CASTER_ID);
        m_Enemy = a_Enemy;
        StopCoroutine(ATTACK_ID);
        StartCoroutine(ATTACK_ID);
    }

    private IEnumerator FollowCaster()
    {
        // The MinValue sentinel cannot equal a real position, so the first pass always places the
        // wasp.
        Vector3 lastCasterPosition = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        while (true)
        {
            if (m_Caster.transform.position != lastCasterPosition)
            {
                SetPosition();
                lastCasterPosition = m_Caster.transform.position;
            }

            if (OnEnemyRequest != null)
            {
                // A subscriber may call SetEnemy from inside this call, which stops this coroutine
                // at its next yield.
                OnEnemyRequest(this);
            }
            yield return 0;
        }
    }

    private IEnumerator Attack()
    {
        float time = 0;
        Vector3 startingPosition = transform.position;

        while (time <= m_WaspData.m_ProjectileAttackDuration)
        {
            time += Time.deltaTime;
            // Ratio can pass 1 on the last frame, for example time 0.76 s over 0.75 s gives about
            // 1.01; Vector3.Lerp clamps that to 1, so the wasp ends on the target.
            float ratio = (time / m_WaspData.m_ProjectileAttackDuration);
            // The target point is read again every frame, so the wasp follows an enemy that moves.
            transform.position = Vector3.Lerp(startingPosition, m_Enemy.VisualReference.HitFXParent.transform.position, ratio);
            yield return 0;
        }
        if (OnAttackEnemy != null)
        {
            OnAttackEnemy(m_Enemy, this);
        }
    }

    public void OnEnterPool()
    {
        ActivateTrail(false);
    }

    public void OnExitPool()
    {
        // Trails stay off when the wasp leaves the pool; Init turns them back on.
        ActivateTrail(false);
    }

    private void ActivateTrail(bool a_IsTrailActivate)
    {
        m_Trail.SetActive(a_IsTrailActivate);
        m_PixelTrail.SetActive(a_IsTrailActivate);
    }
}
