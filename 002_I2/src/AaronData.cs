/*
 * Archer knight tunables: arrow prefab, range, 360-degree targeting and arrow speed.
 */
using UnityEngine;

public class AaronData : KnightData
{
	public FrimaEngine.RData m_ArrowPrefabResourceData;
	public float			m_MaxRange = 100.0f;
	public bool				m_CanAttackFrom360Degree = true;
	public float			m_ArrowSpeedInMeterPerSecond = 35.0f;
}
