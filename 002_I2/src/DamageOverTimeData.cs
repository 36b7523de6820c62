/*
 * Settings for a repeating hit: seconds between hits, damage per hit, hit sound, damage colour,
 * and optional hit FX with its pool.
 */
using UnityEngine;
using FrimaEngine;

public class DamageOverTimeData :StatusEffectData
{
	public float HitFrequency;
	public int HitDamage;
	public string SoundOnHit;
	public EPowerColor m_DamageColor;
	public RData m_HitFX;
	public string m_PoolName;
}
