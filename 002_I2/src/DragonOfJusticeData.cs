/*
 * Settings for the dragon power: return damage values, projectile step speed, loop sound name and
 * effects.
 */
using UnityEngine;
using FrimaEngine;

public class DragonOfJusticeData : PowerData
{
	public int m_FlatBaseDamage = 10;
	public float m_AttackPowerPercentToReturn;
	public float m_ProjectileSpeed = 0.2f;
	public string m_MagicLoopSfxLinkage = "MagicLoop_SFX";
	public RData m_ProjectileFX;
	public RData m_ImpactFX;
}
