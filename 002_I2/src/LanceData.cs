/*
 * Lance tuning: m_ChargeAttackDash is the forward velocity change applied on a charge-attack hit.
 */
using UnityEngine;

public class LanceData : KnightData 
{
	public float m_ChargeAttackDash = 10.0f;
}
