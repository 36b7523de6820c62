/*
 * Configuration for the lava beetle: FX references for its claw impact, attack trail and death.
 */
using UnityEngine;
using FrimaEngine;

public class LavaBeetleData : EnemyData 
{
	public RData m_AttackImpact;
	public RData m_AttackTrail;
	public RData m_Death;
}
