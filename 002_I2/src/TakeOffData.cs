/*
 * Tuning for the take-off: the three delays are the seconds the power waits, and m_LaunchForce is
 * the impulse used both going up and coming down.
 */
using FrimaEngine;

public class TakeOffData : PowerData
{
	public float m_LaunchDelay = 0;
	public float m_LandDelay = 0;
	public float m_BringBackCamDelay = 0;
	public float m_LaunchForce = 0;
	public float m_LandExplosionRadius = 0;
	public float m_AttackPowerPercent = 0;
	public float m_KnockBackForce = 0;
	public int m_FlatBaseDamage = 10;
	public float m_HealingPercentage = 0.7f;
	public float m_HealthRestoreDuration = 7;
	public float m_TickDuration = 1f;
}
