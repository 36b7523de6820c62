/*
 * Tunables for Lava Dragon: trail and nova FX, lava damage over time, nova damage and radius, and
 * a delay before exploding. Several fields default to zero until set in data.
 */
using System;
using FrimaEngine;

[Serializable]
public class LavaDragonData : PowerData
{
    public RData m_ColliderFX;
    public RData m_TrailFX;
    public RData m_WindZone;
    public RData m_Nova;
    public RData m_DragonFX;
	public RData m_CastEndFX;
    public RData m_LavaTornado;
	public int m_LavaDotBaseDamage = 10;
	public float m_LavaDamagePowerPercent = 0;
	public float m_LavaDamageHitFrequency = 0;
	public int m_NovaFlatBaseDamage = 10;
	public float m_NovaDamagePowerPercent = 0;
	public float m_NovaRadius = 0;
	public float m_TimeBeforeExplode = 0;
}
