/*
 * Tuning for the guardian: cooldowns in seconds, blast radius and knockback, and the two blast FX.
 */
using UnityEngine;
using FrimaEngine;

public class LavaGuardianData : EnemyData
{
	public float	m_AttackCooldown;
	public float	m_ShatterStrikeRange;
	public float	m_ShatterStrikeCooldown;
	public float	m_ShatterStrikeKnockback;
	public RData	m_HitShatterStrikeFX;
	public RData	m_ExplosionShatterFX;
}
