/*
 * Singleton that holds a stored Fortrex position, which ClearFortrexPosition resets to zero, and
 * the last combat cube ID, which starts at -1.
 */
using FrimaEngine;
using UnityEngine;

public class NavigationManager : FrimaEngine.MonoSingleton<NavigationManager>
{
    public Vector3 m_FortrexPos;
    public int m_LastCombatCubeID = -1;

    protected override void Init()
    {
    }

    public void ClearFortrexPosition()
    {
        m_FortrexPos = Vector3.zero;
    }
}
