/*
 * Exposes the flame spider's melee hit sampler and the transform its flame attaches to.
 */
using UnityEngine;

public class SpiderFlamewalkerVisualReference : EnemyVisualReference 
{
	public CollisionSampler m_AttackCollision;
	public Transform m_FlameBase;
}
