/*
 * Keeps the Fortrex's controls off while any object with this component is enabled, using a static
 * count shared by every instance. Each enable disables controls and adds one to the count. Each
 * disable subtracts one, and controls come back only when the count returns to zero. For example,
 * with two blockers active, turning one off leaves the count at 1 and controls stay off.
 */
using UnityEngine;
using FrimaEngine;

public class FortrexControlBlocker : MonoBehaviour
{
    private static int stackCount = 0;

    void OnDisable()
    {
        EnableFortrexControl();
    }

    void OnEnable()
    {
        DisableFortrexControl();
    }

    private static void EnableFortrexControl()
    {
        stackCount--;
        if (stackCount == 0 && MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.EnableControls();
        }
    }

    private static void DisableFortrexControl()
    {
        if (MonoSingleton<WorldMapManager>.IsInstantiated && MonoSingleton<WorldMapManager>.Instance.m_Fortrex != null)
        {
            MonoSingleton<WorldMapManager>.Instance.m_Fortrex.DisableControls();
        }
        stackCount++;
    }
}
