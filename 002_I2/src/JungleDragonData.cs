/*
 * Tunables for Jungle Dragon: trail and vine FX, poison damage and hit frequency, and how long the
 * third poison hit immobilizes a target.
 */
using System;
using FrimaEngine;

[Serializable]
public class JungleDragonData : PowerData
{
    public RData m_ColliderFX;
    public RData m_VineFX;
    public RData m_TrailFX;
	public RData m_DragonFX;
	public RData m_CastEndFX;
	public int m_PoisonDotBaseDamage = 10;
	public float m_PoisonAttackPowerPercent = 15;
	public float m_PoisonHitFrequency = 1f;
	public float m_ImmobilizeDuration = 3;
}
