/*
 * Slime-blast tuning: ball damage inputs, fall speed and spawn interval, rain radius, freeze time,
 * splash radius, an offset, and effect assets for the ball, the rain and the impact.
 */
using UnityEngine;
using FrimaEngine;

public class SlimeBlastData : PowerData 
{
	public	Vector3				m_OffsetFromCenter;
	public	int					m_FlatBaseDamage = 10;
	public	float				m_AttackPowerPercent = 25f;
	public	float				m_BallSpeed;
	public	float				m_BallSpawnInterval;
	public	float 				m_Range = 5;
	public	float				m_FreezeDuration = 2;
	public	float 				m_SlimeHitRadius = 2;
	public	FrimaEngine.RData	m_SlimeBlast;
	public	FrimaEngine.RData	m_SlimeBlastRain;
	public	FrimaEngine.RData	m_SlimeImpact;


	public SlimeBlastData()
	{}
}
