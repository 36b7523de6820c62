/*
 * Radius of Clay's charge attack sphere, 3 by default.
 */
using UnityEngine;

public class ClayData : KnightData
{
	public float m_ChargeAttackRange = 3.0f;
}
