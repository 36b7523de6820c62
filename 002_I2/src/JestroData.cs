/*
 * Holds Jestro's tuning: projectile range and flee cooldown, the per-phase data blocks read by the
 * phase components, and the RData references used to play each of his effects.
 */
using FrimaEngine;


public class JestroData : EnemyData
{
	public float m_ProjectileRange;

	public float m_FleeCooldown;

	public JestroPhase1Data Phase1Data;

	public JestroPhase2Data Phase2Data;

	public JestroPhase3Data Phase3Data;

	public RData m_DarkSmokePuffFX;

	public RData m_NovaFX;

	public RData m_ShieldFX;

	public RData m_ChangePhaseFX;

	public RData m_CloneFX;

	public RData m_DarkProjectileFX;

	public RData m_DarkProjectileExplodeFX;

	public RData m_BookGlowFX;

	public RData m_SlowVortex;

	public RData m_SpawnEnemyProjectile;

	public RData m_SpawnEnemyImpact;

	public RData m_HitGroundImpact;

	public RData m_ChargingNovaFX;
}
