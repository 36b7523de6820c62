/*
 * Tunable values for the storm dragon power: FX references, trail and orb damage, the hit
 * interval, orb radius and the orb cap.
 */
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class StormDragonData : PowerData
{
	#region Class & Subclass Variables
	public RData m_TrailFX;
	public RData m_ColliderFX;
	public RData m_ElectrocuteFX;
	public RData m_ExplosionFX;
	public RData m_DragonFX;
	public RData m_CastEndFX;

	public int m_ElectrocuteFlatBaseDamage = 10;
	public float m_ElectrocuteAttackPowerPercent;
	public float m_TrailTickFrequency = 1f;
	/// <summary>
	/// Stun seconds per power version. The version is clamped into this list, so the list needs at
	/// least one entry.
	/// </summary>
	public List<float> m_StunDuration;

	public int m_OrbExplosionFlatBaseDamage = 10;
	public float m_OrbExplosionAttackPowerPercent;
	public float m_OrbExplosionRadius;
	public int m_NbNaxOrbs;
	

	#endregion

}
