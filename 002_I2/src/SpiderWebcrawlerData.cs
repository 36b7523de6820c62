/*
 * Holds the web spider's attack cooldown range, plus its web cooldown, effects, ball speed and
 * paralysis time.
 */
using UnityEngine;
using FrimaEngine;

public class SpiderWebcrawlerData : EnemyData
{
	public float MinAttackCooldown;
	public float MaxAttackCooldown;

	[Header("Web")]
	public float m_WebSpidCooldown = 10f;
	public RData m_WebBall;
	public RData m_WebShoot;
	public RData m_WebImpact;
	public float m_WebBallSpeed = 10f;
	public float m_ImmobilizeDuration = 2f;
}
