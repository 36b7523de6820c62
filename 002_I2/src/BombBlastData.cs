/*
 * Tuning values for the bomb blast: direct and burn tick damage inputs, burn frequency, explosion
 * radius, a distance value, camera shake parameters and effect references.
 */
using UnityEngine;
using FrimaEngine;

public class BombBlastData : PowerData
{
	public int 	m_DirectFlatBaseDamage 	= 10;
	public float m_DirectDamagePercent = 1.5f;
	public int m_TickBurnDotBaseDamage = 10;
	public float m_TickBurnDamagePercent = 0.2f;
	public float m_HitFrequency = 1;
	public int m_ExplosionRadius = 3;
	public float m_Distance = 3.5f;
	public float m_CamShakeDuration = 0.25f;
	public float m_CamShakeIntensity = 60;
	public float m_CamShakeDamping = 0.75f;
	
	public RData m_BombFX;
	public RData m_ExplosionFX;
	public RData m_BurnFX;
}
