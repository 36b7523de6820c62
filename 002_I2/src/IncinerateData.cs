/*
 * Tunables for Incinerate: per-fireball damage, fireball count, impact radius and the diameter of
 * the rain zone.
 */
using System;
using FrimaEngine;

[Serializable]
public class IncinerateData : PowerData
{
	public RData m_fireball;
	public RData m_impactFX;
	public int m_FlatBaseDamage = 10;
	public float m_AttackPowerPercent = 35;
	public int m_FireBallCount = 6;
	public float m_FireballImpactRadius = 2f;
	public float m_RainDiameter = 5f;
}
