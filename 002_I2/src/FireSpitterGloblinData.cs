/*
 * Spit range, cooldown and explosion settings; every default is zero.
 */
using UnityEngine;

public class FireSpitterGloblinData : EnemyData
{
	public float m_SpitFireRange = 0;
	public float m_SpitFireCooldown = 0;
	public float m_ExplosionDelay = 0;
	public float m_ExplosionRadius = 0;
}
