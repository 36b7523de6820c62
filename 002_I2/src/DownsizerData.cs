/*
 * Settings for the downsizer power, read by DownsizerPower: effect assets, damage modifier values,
 * timings, and shrink scale and speed.
 */
using UnityEngine;
using FrimaEngine;

public class DownsizerData : PowerData
{
	public RData m_ActivationFX;
	public RData m_ShrinkFX;
	public RData m_GrowFX;
	
	public int m_FlatBaseDamage = 25;
	public float m_AttackPowerPErcent = 0.7f;
	public float m_ChanceToMiss = 0.2f;
	public float m_ShrinkGrowthDelay = 0.5f;
	/// <summary>
	/// This is a fraction of the power's duration, not a time in seconds: the grow-back warning
	/// starts this share of the duration before the end.
	/// </summary>
	public float m_WarningSpawnDelay = 0.2f;
	public Vector3 m_EnemyShrinkScale = new Vector3( 0.5f, 0.5f, 0.5f );
	public Vector3 m_ScaleSpeed = new Vector3( 0.1f, 0.1f, 0.1f );
}
