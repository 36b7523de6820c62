/*
 * Tuning for the falling sword: heights and fall speed in world units, m_BuffRange as the zone
 * radius, and the two multipliers given to the zone's statuses.
 */
using FrimaEngine;

public class SwordOfStrengthAndSupremacyData : PowerData
{
	public float m_FadeoutStartTime = 10f;
	public float m_StartingHeight = 5f;
	public float m_SwordFallingSpeed = 20f;
	public float m_SwordDepthInGround = -2f;
	public float m_SwordAnimationDelay = 2f;
	public float m_BuffRange = 6.5f;
	public float m_DamageMultiplier = 0.15f;
	public float m_CritDamageMultiplier = 0.25f;

	public RData m_Explosion_FX;
	public RData m_Glow_FX;
	public RData m_Sword_FX;
}
