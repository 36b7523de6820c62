/*
 * Makes an enemy wander for a set time. OnEnter shows an icon and starts a coroutine that picks a
 * new random heading every two seconds. OnUpdate counts the timer down and moves the enemy along
 * that heading. Timer expiry or interruption sets m_Done, which ends both loops, and removes the
 * icon; only expiry raises BehaviorDone.
 */
using System;
using System.Collections;
using UnityEngine;

public class ConfusedBehaviour : CrowdControledBehaviour
{
    private const string DO_RANDOMIZE_DIRECTION = "RandomizeDirection";

    private EnemyController m_Character;

    private Vector3 m_RandomForward;
    private Vector3 m_Dir;


    private EFX m_IconToUse = EFX.CONFUSED_ICON;
    private float m_ConfuseTimer;
    private bool m_Done = false;

    public ConfusedBehaviour()
    {
    }

    void OnDestroy()
    {
        m_Done = true;
        StopAllCoroutines();
        m_Character.RemoveIcon(m_IconToUse, "CombatGeneric");
    }

    void SetAnimatorBool(bool a_IsActivated)
    {
        m_Character.GetAnimator().SetBool("IsIdle", a_IsActivated);
        m_Character.GetAnimator().SetBool("IsRunning", a_IsActivated);
    }

    public override void OnEnter(object[] aParams)
    {
        m_Done = false;
        // aParams[0] must box a float exactly, since a boxed int or double throws when unboxed as
        // float; aParams[1] is unboxed as int and then cast to EFX.
        m_ConfuseTimer = (float) aParams[0];
        m_IconToUse = (EFX) (int) aParams[1];
        m_Character = GetComponent<EnemyController>();
        m_Character.AddIcon(m_IconToUse, "CombatGeneric");
        SetAnimatorBool(true);
        // Stopping by name before starting keeps a re-entered effect from running two heading
        // loops at once.
        this.StopCoroutine(DO_RANDOMIZE_DIRECTION);
        this.StartCoroutine(DO_RANDOMIZE_DIRECTION);
    }

    public override void OnUpdate()
    {
        if (m_Done)
        {
            return;
        }

        if (m_ConfuseTimer > 0)
        {
            m_ConfuseTimer -= Time.deltaTime;
            m_Character.MoveTowards(m_Dir, true, true);
        }
        else
        {
            // A dead enemy's animator flags are left as they are; only a living one is returned
            // from the forced idle/running state.
            if (!m_Character.IsDead())
            {
                SetAnimatorBool(false);
            }

            m_Character.RemoveIcon(m_IconToUse, "CombatGeneric");
            m_Done = true;
            this.StopCoroutine(DO_RANDOMIZE_DIRECTION);
            OnBehaviorDone();
        }
    }

    public override void OnInterrupted()
    {
        m_Done = true;
        this.StopCoroutine(DO_RANDOMIZE_DIRECTION);
        m_Character.RemoveIcon(m_IconToUse, "CombatGeneric");
    }

    IEnumerator RandomizeDirection()
    {
        while (!m_Done)
        {
            m_Dir = m_Character.transform.forward;
            m_Dir = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * m_Dir;
            m_Character.transform.forward = m_Dir;
            // m_Dir holds the new forward scaled by 25, and OnUpdate passes it to MoveTowards
            // until the next re-roll.
            m_Dir = m_Character.transform.forward * 25.0f;
            yield return new WaitForSeconds(2.0f);
        }
    }

    public override void Reset()
    {
    }
}
