/*
 * Damage-over-time settings plus the chance, damage, hit frequency and duration of a poison
 * applied on hits.
 */
using UnityEngine;

public class PoisonDamageOverTimeData : DamageOverTimeData
{
	public float m_ChanceToApplyPoison;
	public float m_PoisonDamage;
	public float m_PoisonHitFequency;
	public float m_PoisonDuration;
}
