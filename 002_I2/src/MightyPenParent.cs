/*
 * Holds two pen holders around the caster. Init hands the data to every child pen, places the
 * holders above the caster's head and starts GoToStartPosition, which after a delay moves them out
 * to either side. Update keeps this object on the caster each frame. Once the move ends,
 * LateUpdate spins it about the caster's up axis, carrying both holders around, and pens poll
 * IsMovementDone to know when they may attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MightyPenParent : MonoBehaviour 
{
    #region Fields

    /// <summary>
    /// Seconds of accumulated frame time that the move to the side positions lasts; also used as
    /// the Slerp factor.
    /// </summary>
    private const float DELTA_NEEDED = 0.4f;
    public Transform m_Holder1;
    public Transform m_Holder2;

    private MightyPenData m_Data;
    private Vector3 m_PosToGoRight;
    private Vector3 m_PosToGoLeft;
    private Vector3 m_LeftOffset;
    private Vector3 m_RightOffset;
    
    private bool m_CanRotate;

    #endregion

    #region UnityMethods
    #endregion

    #region Public

    public void Init(MightyPenData aData)
    {
        m_Data = aData;
        m_CanRotate = false;
        m_RightOffset = new Vector3(-m_Data.m_RotationRadius, 0, 0);
        m_LeftOffset = new Vector3(m_Data.m_RotationRadius, 0, 0);

        m_PosToGoLeft = m_Data.m_Caster.transform.position + m_LeftOffset;
        m_PosToGoRight = m_Data.m_Caster.transform.position + m_RightOffset;

        MightyPenPen[] pens = GetComponentsInChildren<MightyPenPen>();
        foreach( MightyPenPen pen in pens)
        { 
            pen.Init(aData);
        }

        SetBasePosition();
        StartCoroutine(GoToStartPosition());
    }

    #endregion

    #region Private

    private void SetBasePosition()
    {
        Vector3 headPosition = m_Data.m_Caster.VisualReference.OverheadTransform.position;
        // Worked example with spacing 2: the first holder goes to head x + 1, then x drops by 2,
        // so the second holder goes to head x - 1.
        headPosition.x += m_Data.m_SpaceBetweenPens * 0.5f;
        for(int i = 0; i < 2; ++i)
        {
            headPosition.x -= (i) * m_Data.m_SpaceBetweenPens;
            if(i%2 == 0)
            {
                m_Holder1.transform.position = headPosition;
            }
            else
            {
                m_Holder2.transform.position = headPosition;
            }
        }
    }

    private void Update()
    {
        if(m_Data != null)
        { 
            transform.position = m_Data.m_Caster.transform.position;
        }
    }

    private void LateUpdate()
    {
        if(m_CanRotate)
        {
            // Transform.Rotate takes degrees, so the speed is in degrees per second.
            transform.Rotate(m_Data.m_Caster.transform.up, m_Data.m_RotationAroundPlayerSpeed * Time.deltaTime);
        }
    }
    #region Coroutines

    private IEnumerator GoToStartPosition()
    {
        yield return new WaitForSeconds(1.5f);
        float delta = 0.0f;
        while (delta < DELTA_NEEDED) 
        {
            // Targets are recomputed each step because the caster may move. Holder 1 heads for
            // +radius on x and holder 2 for -radius.
            m_PosToGoLeft = m_Data.m_Caster.transform.position + m_LeftOffset;
            m_PosToGoRight = m_Data.m_Caster.transform.position + m_RightOffset;
            
            float dt = Time.deltaTime;
            delta += dt;
            for(int i = 0; i < 2; ++i)
            {
                if(i == 0)
                {
                    // The growing delta is used as the Slerp factor, so each step closes more of
                    // the remaining gap.
                    m_Holder1.transform.position = Vector3.Slerp(m_Holder1.transform.position, m_PosToGoLeft, delta);
                }
                else
                {
                    m_Holder2.transform.position = Vector3.Slerp(m_Holder2.transform.position, m_PosToGoRight, delta);
                }
                // The yield sits inside the for loop, so the two holders move on alternating
                // frames and delta grows once per pair.
                yield return null;
            }
        }
        m_CanRotate = true;
    }

    #endregion
    #endregion

    public bool IsMovementDone
    {
        get{ return m_CanRotate; }
    }
}
