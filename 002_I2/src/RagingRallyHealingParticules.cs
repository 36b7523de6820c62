/*
 * A heal particle that first flies out on a launch impulse and then hands off to the
 * MoveToCharacter coroutine. Init fills the base fields and starts MoveOnImpulsion. Each frame,
 * MoveOnImpulsion adds m_Impulsion and drops 0.105 in y, until about one second of frame time has
 * passed.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using FrimaEngine;

public class RagingRallyHealingParticules : BladeOfBraveryHealParticle 
{
    private float m_InternalTimer = 0f;
    private Vector3 m_Impulsion;
    private Transform m_FromT;

    public void Init(Transform aFrom, CharacterController aTo, HealEffectData aHealData, Vector3 aImpulsion)
    {
        m_SFXToPlay = "Healing_Sound";
        m_HealData = aHealData;
        m_FromT = aFrom;
        m_To = aTo;
        m_Direction = ((m_FromT.position - m_To.transform.position).normalized * 0.75f);
        m_Impulsion = aImpulsion;
        m_MagnetForce = 100f;
        
        StartCoroutine("MoveOnImpulsion");
    }

    IEnumerator MoveOnImpulsion()
    {
        float fakeGravity = 0.105f;

        while(m_InternalTimer < 1f)
        {
            // The step is applied per frame, not per second, so the distance travelled depends on
            // frame rate.
            Vector3 newPosition = transform.position + m_Impulsion;

            newPosition.y -= fakeGravity;

            transform.position = newPosition;
            m_InternalTimer += Time.deltaTime;
            yield return null;
        }

        m_InternalTimer = 0f;
        
        StartCoroutine("MoveToCharacter");
        StopCoroutine("MoveOnImpulsion");
    }
}
