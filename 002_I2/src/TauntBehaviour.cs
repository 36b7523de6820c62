/*
 * Pulls an enemy toward a taunt position for a set time. The parameters give a stop distance, a
 * duration and the position, at the indices named by the constants. Each update counts the
 * duration down, runs the enemy toward the position while it is farther than the buffer, and idles
 * it once inside the buffer. When the time runs out, or on interruption, updating stops and the
 * behavior reports done.
 */
using FrimaEngine;
using UnityEngine;

public class TauntBehaviour : CrowdControledBehaviour
{
    /// <summary>
    /// These give the order of the values OnEnter expects in aParams.
    /// </summary>
    private const int DISTANCE_BUFFER_INDEX = 0;
    private const int DURATION_INDEX = 1;
    private const int POSITION_INDEX = 2;

    private const string IS_RUNNING_ID = "IsRunning";

    private EnemyController m_Character;
    private float m_DistanceBufferRange;
    private float m_TauntDuration;
    private Vector3 m_TauntPosition;
    private bool m_CanUpdate;

    private void OnDestroy()
    {
        // This clears the update flag without calling OnBehaviorDone.
        m_CanUpdate = false;
    }

    public override void OnEnter(object[] aParams)
    {
        m_Character = GetComponent<EnemyController>();
        m_Character.GetAnimator().SetBool(IS_RUNNING_ID, true);
        // The values are unboxed, so aParams[0] and aParams[1] must be floats and aParams[2] must
        // be a Vector3.
        m_DistanceBufferRange = (float) aParams[DISTANCE_BUFFER_INDEX];
        m_TauntDuration = (float) aParams[DURATION_INDEX];
        m_TauntPosition = (Vector3) aParams[POSITION_INDEX];
        m_CanUpdate = true;
    }

    public override void OnUpdate()
    {
        if (!m_CanUpdate)
        {
            return;
        }

        m_TauntDuration -= Time.deltaTime;
        
        // Example: with a 3 s duration and a buffer of 2, the enemy runs for 3 s whenever it is
        // more than 2 units away and idles within 2 units; after that, running is switched off and
        // Stop ends the behavior.
        if (m_TauntDuration <= 0 )
        {
            m_Character.GetAnimator().SetBool(IS_RUNNING_ID, false);
            Stop();
        }
        else
        {
            if (Vector3.Distance(transform.position, m_TauntPosition) > m_DistanceBufferRange)
            {
                m_Character.MoveTowards(m_TauntPosition, true, true);
            }
            else
            {
                m_Character.GetAnimator().SetBool(IS_RUNNING_ID, false);
                m_Character.GoIdle();
            }
        }
    }

    public override void OnInterrupted()
    {
        Stop();
    }

    private void Stop()
    {
        m_CanUpdate = false;
        OnBehaviorDone();
    }

    public override void Reset()
    {
    }
}
