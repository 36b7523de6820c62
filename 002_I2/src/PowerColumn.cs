/*
 * A recycled row in a virtual scroll list that shows up to five power icons. UnPool fills the
 * icons from PowerColumnData and hides slots with no data. Pool clears the icons and detaches
 * their click handler before the row is reused.
 */
using FrimaEngine;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PowerColumn : VirtualScrollItem {

    /// <summary>
    /// Awake fills this array as red, green, blue, white, yellow. UnPool feeds m_PowerData[i] to
    /// m_Icons[i], so the data must follow the same order.
    /// </summary>
    public PowerIcon[] m_Icons = new PowerIcon[5];
    public PowerIcon m_BluePower;
    public PowerIcon m_GreenPower;
    public PowerIcon m_RedPower;
    public PowerIcon m_WhitePower;
    public PowerIcon m_YellowPower;

    /// <summary>
    /// Keeps the handler assigned in UnPool so that Pool can detach that same delegate.
    /// </summary>
    Action<EPower> OnClickAction;

    void Awake()
    {
        m_Icons[0] = m_RedPower;
        m_Icons[1] = m_GreenPower;
        m_Icons[2] = m_BluePower;
        m_Icons[3] = m_WhitePower;
        m_Icons[4] = m_YellowPower;
    }

    public override void Pool()
    {
        base.Pool();
        for (int i = 0; i < m_Icons.Length; ++i)
        {
            m_Icons[i].SetPower(EPower.NONE);
            m_Icons[i].SetIsAvailable();
            // Detaching here keeps a reused column from firing the callback of the data it showed
            // before.
            m_Icons[i].OnPowerSelected -= OnClickAction;
        }
    }

    public override void UnPool(IVirtualScrollItemMetaData aMetaData)
    {
        base.UnPool(aMetaData);
        PowerColumnData lData = aMetaData.Data as PowerColumnData;

        for (int i = 0; i < m_Icons.Length; ++i)
        {
            if (lData.m_PowerData[i] == null)
            {
                m_Icons[i].gameObject.SetActive(false);
            }
            else
            {
                if (!m_Icons[i].gameObject.activeSelf)
                {
                    m_Icons[i].gameObject.SetActive(true);
                }
                m_Icons[i].SetPower(lData.m_PowerData[i].m_PowerId);
                m_Icons[i].DisplayPowerLevel();

                // All icons in a column share the data's OnClickPower, so this field ends up
                // holding that one handler.
                OnClickAction = lData.OnClickPower;
                m_Icons[i].OnPowerSelected += OnClickAction;

                if (lData.m_PowerData[i].m_IsLocked)
                {
                    m_Icons[i].SetIsLocked(false);
                }
                else
                {
                    m_Icons[i].SetIsAvailable();
                }

                if(lData.m_PowerData[i].m_IsSelected)
                {
                    m_Icons[i].SetIsSelected();
                }

                if(lData.m_PowerData[i].m_IsCurrentlySelected)
                {
                    m_Icons[i].SetIsCurrentlySelected();
                }
            }
        }
    }

    /// <summary>
    /// A linear search over the five icons that returns null when this column is not showing the
    /// power.
    /// </summary>
    public PowerIcon GetPowerIcon(EPower aPowerId)
    {
        for (int i = 0; i < m_Icons.Length; ++i)
        {
            if (m_Icons[i].Power == aPowerId)
            {
                return m_Icons[i];
            }
        }
        return null;
    }
}
