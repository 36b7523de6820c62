/*
 * Opens the world map's mission confirm when the Fortrex comes within
 * m_CombatCubeDetectionDistance of this object, and closes it once the Fortrex moves back out.
 */
using UnityEngine;

public class TouchPointCube : MonoBehaviour
{
    public EZone m_Zone;
    private bool m_TouchpointConfirmActive = false;

    void Update()
    {
        if (this.gameObject.activeSelf)
        {
            // The flag makes each crossing call ShowMissionConfirm once rather than every frame.
            // At exactly the detection distance neither test passes, so the current state holds.
            if(m_TouchpointConfirmActive == false)
            {
                if (Vector3.Distance(FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position, transform.position) < FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_CombatCubeDetectionDistance)
                {
                    m_TouchpointConfirmActive = true;
                    FrimaEngine.MonoSingleton<WorldMapManager>.Instance.ShowMissionConfirm(true, null, this.gameObject, ECombatCubeState.STATE_ACTIVE, this);
                }
            }
            else
            {
                if (Vector3.Distance(FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position, transform.position) > FrimaEngine.MonoSingleton<WorldMapManager>.Instance.m_CombatCubeDetectionDistance)
                {
                    m_TouchpointConfirmActive = false;
                    FrimaEngine.MonoSingleton<WorldMapManager>.Instance.ShowMissionConfirm(false, null, this.gameObject, ECombatCubeState.STATE_ACTIVE, this);
                }
            }
        }
    }
}
