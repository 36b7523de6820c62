/*
 * Draws a line between two objects, 1 unit above each, and updates both ends every frame while it
 * is initialized. The pool hooks clear that flag, so a pooled line stops tracking. FadeChainLight
 * lowers the line material's alpha in 0.1 steps and then returns the line object to the "Power"
 * pool.
 */
using FrimaEngine;
using System;
using System.Collections;
using UnityEngine;

public class NexoBladeTargetingLightning : UnityBehaviour, IPoolableObject
{

    /// <summary>
    /// Point indices in the LineRenderer for the two ends of the line.
    /// </summary>
    public const Int32 ORIGIN_INDEX = 0;
    public const Int32 TARGET_INDEX = 1;

    public LineRenderer m_Line;
    GameObject m_Origin;
    GameObject m_Target;

    Boolean m_IsInited;
    public void Init(GameObject a_Origin, GameObject a_Target)
    {
        m_Origin = a_Origin;
        m_Target = a_Target;

        UpdatePosition();

        m_IsInited = true;
    }
    public void OnExitPool()
    {
        m_IsInited = false;
    }
    public void OnEnterPool()
    {
        m_IsInited = false;
    }
    void Update()
    {
        if (m_IsInited)
        {
            UpdatePosition();
        }
    }
    void UpdatePosition()
    {
        // A disabled line is not moved.
        if (!m_Line.enabled)
        {
            return;
        }

        // Each end is updated only while its object exists, so if one object is destroyed, that
        // end keeps its last position.
        if (m_Target != null)
        {
            m_Line.SetPosition(TARGET_INDEX, m_Target.transform.position + Vector3.up);
        }
        if (m_Origin != null)
        {
            m_Line.SetPosition(ORIGIN_INDEX, m_Origin.transform.position + Vector3.up);
        }
    }
    /// <summary>
    /// aSpeed is the number of seconds between alpha steps, so with aSpeed 0.05 the roughly ten
    /// steps take about half a second.
    /// </summary>
    public IEnumerator FadeChainLight(Single aSpeed, Int32 aIndexChain)
    {
        Material shader = m_Line.material;
        Single alpha = 1.0f;
        Color color = shader.color;

        Boolean stop = false;
        while (!stop)
        {
            alpha -= 0.1f;
            color.a = alpha;
            shader.color = color;

            if (alpha <= 0.0f)
            {
                stop = true;
                // Pooling happens on the step that reaches zero alpha, after which the coroutine
                // waits once more and exits.
                MonoSingleton<FXManager>.Instance.AddToPool(m_Line.gameObject, "Power");
            }
            yield return new WaitForSeconds(aSpeed);
        }
    }
}
