/*
 * Tuning values for the hammer time power, held as public fields with defaults.
 */
using UnityEngine;

public class HammerTimeData : PowerData 
{
	public float AttackCooldown = 1f;

	public int m_FlatBaseDamage = 10;

	public float AttackPowerPercent = 50f;

	public float AttackRange = 5f;
    
    public float m_AoeOnHit = 1f;
}
