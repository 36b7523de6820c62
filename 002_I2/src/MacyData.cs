/*
 * Macy tuning: m_ChargeAttackStun is the duration passed to GoStun on charge-attack hits.
 */
using UnityEngine;

public class MacyData : KnightData 
{
	public float m_ChargeAttackStun = 1.0f;
}
