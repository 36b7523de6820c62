/*
 * Each physics step, moves this object to the position target plus offset and turns it to face the
 * orientation target. Target must be set before the first FixedUpdate, because the follow data is
 * read unchecked.
 */
using UnityEngine;

public class CombatCamTransitionTarget : MonoBehaviour
{
	private CamFollowTarget 	m_CamFollowTarget;

	public CamFollowTarget 		Target
	{
		set
		{
			m_CamFollowTarget = value;
		}
	}

	void FixedUpdate()
	{
		transform.position = m_CamFollowTarget.m_Pos.m_Target.position + m_CamFollowTarget.m_Pos.m_Offset;
		transform.rotation = Quaternion.LookRotation(m_CamFollowTarget.m_Ori.m_Target.position - transform.position);
	}
}
