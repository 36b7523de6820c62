/*
 * Rushing Strike settings: charge, impact, trail and vortex effects, the trigger resource, rush
 * speed and range, flat and fractional damage, knockback force, and a boss attack-percent
 * modifier.
 */
using FrimaEngine;
using UnityEngine;

public class RushingStrikeData : PowerData
{
	public RData m_ChargeFX;

	public RData m_ImpactFX;

	public RData m_TrailFX;

	public RData m_VortexFX;

	public RData m_RushingTrigger;

	public float m_RushSpeed = 100f;

	public float m_MaxRange = 10f;

	public int m_FlatBaseDamage = 10;

	[Range(0f, 1f)]
	public float m_DecimalPercentDamage = 0.05f;

	public float m_KnockBackForce = 50f;

	public float m_AttackPercentModifierBoss = 2f;
}
