/*
 * Tuning for the frog rain power: FX, rain and explosion radii, timings, and the flat and
 * attack-power parts of explosion damage.
 */
using FrimaEngine;
using UnityEngine;

public class BullfrogSuperboundData : PowerData {
	public RData m_FXFrogJumpUp;
	public RData m_FXFrogJumpDown;
	public RData m_FXAura;

	public float m_ExplosionRadius = 2f;
	public float m_RainRadius = 4f;
	public float m_IntervalDrop;
	public int m_DommageExplosionFlatBaseDamage = 10;
	public float m_DommageExplosionAttackPowerPercent = 0.5f;
	public float m_IntervalSummon = 0.5f;
}
