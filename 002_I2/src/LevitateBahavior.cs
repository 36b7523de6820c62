/*
 * Lifts a character by a given height, holds it in the air, then lowers it back, with physics off
 * throughout. OnEnter reads the timings and height and starts GoTo. After landing, GoTo raises
 * OnEnemyGrounded and calls Stop, which restores physics and raises BehaviorDone. Destroying the
 * component or interrupting the effect also goes through Stop.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevitateBahavior : CrowdControledBehaviour
{
    private const string GO_TO_ID = "GoTo";
    private const int ASCENSION_DURATION_INDEX = 0;
    private const int LEVITATE_DURATION_INDEX = 1;
    private const int POSITION_INDEX = 2;

	public event Action<CharacterController, LevitateBahavior> OnEnemyGrounded; 

    private CharacterController m_Character;

    private float m_AscensionDuration;
    private float m_LevitateDuration;
    private float m_NewY;

    public LevitateBahavior()
    {
    }

    void OnDestroy()
    {
        Stop();
    }

    public override void OnEnter(object[] aParams)
    {
        m_Character = GetComponent<CharacterController>();

        // All three params must be boxed floats; the descent reuses m_AscensionDuration, so going
        // up and coming down take equal time.
        m_AscensionDuration = (float)aParams[0];
        m_LevitateDuration = (float)aParams[1];
        m_NewY = (float)aParams[2];

        m_Character.GoIdle();
        m_Character.DisablePhysics();

        StopCoroutine(GO_TO_ID);
        StartCoroutine(GO_TO_ID);
    }

    IEnumerator GoTo()
    {
        Vector3 startingPos = m_Character.transform.position;
        Vector3 newPos = m_Character.transform.position;
        newPos.y += m_NewY;

        float time = 0;
        float ratio = 0;

        while (time < m_AscensionDuration)
        {
            time += Time.deltaTime;
            ratio = time / m_AscensionDuration;
            // Clamping to 1 lands the last frame exactly on the target when deltaTime overshoots;
            // with a duration of 0.5 and time at 0.52, the ratio 1.04 becomes 1.
            ratio = ratio <= 1 ? ratio : 1;

            m_Character.transform.position = Vector3.Lerp(startingPos, newPos, ratio);
            yield return 0;
        }

        time = 0;
        
        while (time < m_LevitateDuration)
        {
            time += Time.deltaTime;

            yield return 0;
        }

        time = 0;
        ratio = 0;

        while (time < m_AscensionDuration)
        {
            time += Time.deltaTime;
            ratio = time / m_AscensionDuration;
            ratio = ratio <= 1 ? ratio : 1;

            m_Character.transform.position = Vector3.Lerp(newPos, startingPos, ratio);
            yield return 0;
        }

		// The event fires before Stop, so listeners see the character back at its start position
		// with physics still disabled.
		if(OnEnemyGrounded != null)
		{
			OnEnemyGrounded(m_Character, this);
		}

		yield return 0;

        Stop();
    }

    public override void OnUpdate()
    {
    }

    public override void Reset()
    {
    }

    public override void OnInterrupted()
    {
        Stop();
    }

    void Stop()
    {
        m_Character.EnablePhysics();
        StopCoroutine(GO_TO_ID);
        OnBehaviorDone();
    }
}
