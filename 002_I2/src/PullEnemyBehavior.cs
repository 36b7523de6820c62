/*
 * Drags an enemy toward a Transform for a fixed time. OnEnter reads the target from aParams[1] and
 * the duration from aParams[2]. OnUpdate moves the enemy toward the target's current position
 * until the duration runs out, then Stop raises BehaviorDone.
 */
using UnityEngine;

public class PullEnemyBehavior : CrowdControledBehaviour
{
    private const int FORCE_INDEX = 0;
    private const int PULL_DIRECTION_INDEX = 1;
    private const int PULL_DURATION_INDEX = 2;

    private const string IS_RUNNING_ID = "IsRunning";

    private EnemyController m_Character;

    private float m_PullDuration;
    private Transform m_PullDirection;
    private bool m_CanUpdate;

    public PullEnemyBehavior()
    {
    }

    void OnDestroy()
    {
        m_CanUpdate = false;
    }

    public override void OnEnter(object[] aParams)
    {
        m_Character = GetComponent<EnemyController>();
        m_Character.GetAnimator().SetBool(IS_RUNNING_ID, false);

        m_PullDirection = (Transform)aParams[1];
        m_PullDuration = (float)aParams[2];
        m_CanUpdate = true;
    }

    public override void OnUpdate()
    {
        if (!m_CanUpdate)
        {
            return;
        }

        // The countdown runs before the move, so the frame that reaches zero stops without a last
        // step; Stop clears m_CanUpdate so later updates do nothing.
        m_PullDuration -= Time.deltaTime;

        if (m_PullDuration <= 0f)
        {
            Stop();
            return;
        }

        m_Character.MoveTowards(m_PullDirection.position, true, true);
    }

    public override void OnInterrupted()
    {
        Stop();
    }

    void Stop()
    {
        m_CanUpdate = false;
        OnBehaviorDone();
    }

    public override void Reset()
    {
    }
}
