/*
 * Tunable Raptor Bite settings: three effect resources plus the flat and attack-power inputs that
 * each trap's damage combines.
 */
using FrimaEngine;
using UnityEngine;

public class RaptorBiteData : PowerData
{
	public RData m_ActivateFX;
	public RData m_TrapFX;
	public RData m_SnapFX;
	public float m_AttackPowerPercent = 5f;
	public int m_FlatBaseDamage = 100;
}
