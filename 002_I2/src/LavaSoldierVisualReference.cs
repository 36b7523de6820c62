/*
 * Scene references: the knight-detecting attack sampler and the charged-attack trail and glow.
 */
using FrimaEngine;
using UnityEngine;

public class LavaSoldierVisualReference : EnemyVisualReference
{
	public CollisionSampler AttackHitSampler;
	public GameObject m_WeaponTrail;
	public GameObject m_WeaponGlow;
}
