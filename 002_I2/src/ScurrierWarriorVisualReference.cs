/*
 * Scene references: spin trail anchor, swing effect objects, and samplers for swing reach, chase
 * distance and spin.
 */
using UnityEngine;

public class ScurrierWarriorVisualReference : EnemyVisualReference
{
	public Transform mWhirlwindTrailPos;
	public GameObject m_AttackTrail;
	public GameObject m_AttackGlow;

	public CollisionSampler mMeleeAttackCollisionSampler;
	public CollisionSampler mDistanceCollisionSampler;
	public CollisionSampler mWhirlwindCollisionSampler;
}
