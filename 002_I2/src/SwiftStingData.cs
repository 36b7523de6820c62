/*
 * Tuning for the bouncing sting: damage grows with each bounce, m_NbEnnemiesMax caps the chain,
 * and m_FoxSpeed is the projectile's speed in units per second.
 */
using UnityEngine;
using FrimaEngine;

public class SwiftStingData : PowerData
{
	public int m_FlatBaseDamage = 10;
	public float m_InitialAttackPowerPrecent = 0.25f;
	public float m_BounceAttackPowerPercent = 0.1f;
	public float m_KnockbackForce = 2f;
	public int m_NbEnnemiesMax = 10;
	public float m_FoxSpeed = 0.05f;

	public RData m_FX_Activate;
	public RData m_FX_Icon;
	public RData m_FX_Impact;

	public SwiftStingData()
		: base()
	{
	}

}
