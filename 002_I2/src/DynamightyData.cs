/*
 * Settings for the dynamite power: effect assets, launch speed ranges for the small dynamite
 * thrown by the big one, and the spawn distance in front of the caster.
 */
using UnityEngine;
using FrimaEngine;

public class DynamightyData : PowerData
{
	public RData m_BigDynamite;
	public RData m_SmallDynamite;
	public RData m_BigExplosion;
	public RData m_SmallExplosion;
	public RData m_Shadow;
	public float m_MinSmallDynamiteHeight = 5f;
	public float m_MaxSmallDynamiteHeight = 8f;
	public float m_SmallDynamiteDistanceX = 4f;
	public float m_MinSmallDynamiteDepth = -5f;
	public float m_MaxSmallDynamiteDepth = 5f;
	public float m_DistanceSpawnPosition = 2f;
}
