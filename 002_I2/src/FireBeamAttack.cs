/*
 * A damage-over-time beam. StartAttack parents a beam effect to this object and turns on ticking.
 * Each time the delay passes, Update samples knight-layer collisions and hands every character
 * found to the registered callback. StopAttack ends ticking and returns the effect to the pool.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class FireBeamAttack : MonoBehaviour
{
    public CollisionSampler m_CollisionSampler;
    public float m_DamageDelay;

    private float m_CurrentDelay;
    private Action<CharacterController> m_OnHit;
    private bool m_IsAttackActive;
    private GameObject m_BeamFX;


	// Update is called once per frame
	void Update () {

        if(m_IsAttackActive)
        {

            m_CurrentDelay += Time.deltaTime;

            if (m_CurrentDelay > m_DamageDelay && m_CollisionSampler != null)
            {
                // Leftover time is dropped, so ticks land slightly later than the delay; with a
                // 0.5 s delay, each tick comes on the first frame past 0.5 s.
                m_CurrentDelay = 0.0f;

                System.Collections.Generic.List<GameObject> tCollisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
                foreach (GameObject tHit in tCollisionList)
                {
                    CharacterController tCharacterHit = tHit.GetComponent<CharacterController>();
                    if(tCharacterHit)
                    {
                        m_OnHit(tCharacterHit);
                    }
                }
            }
        }
	}

    public void SetHitCallback(Action<CharacterController> OnHit)
    {
        // Delegates are combined, so each call adds another handler instead of replacing the last
        // one.
        m_OnHit += OnHit;
    }
    public void StartCharge(RData aFX)
    {
        FXManager.Instance.PlayFX(aFX, transform.position, transform.forward, 3.0f, "CombatSpecific");
    }

    public void StartAttack(GameObject aTarget, RData aFX, float aDamageDelay)
    {
        m_DamageDelay = aDamageDelay;
        m_IsAttackActive = true;

        m_BeamFX = FXManager.Instance.PlayFX(aFX, transform.position, transform.forward, 0.0f, "CombatSpecific").gameObject;
        m_BeamFX.transform.parent = transform;
    }

    public void StopAttack()
    {
        m_IsAttackActive = false;
        m_CurrentDelay = 0.0f;

        if(m_BeamFX != null)
        {
            m_BeamFX.transform.parent = null;

			FXManager.Instance.AddToPool(m_BeamFX.transform.gameObject, "CombatSpecific");
            m_BeamFX = null;
        }
    }
}
