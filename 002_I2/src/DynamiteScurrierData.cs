/*
 * Tuning for the scurrier's attack cooldowns and special-attack animation speed.
 */
using UnityEngine;

public class DynamiteScurrierData : EnemyData
{
	public float MinCooldown = 2f;
	public float MaxCooldown = 3f;
	public float m_BombardmentSpeedFactor = 0.8f;
    public float m_ThreeDynamiteCoolDown = 12.0f;
}
