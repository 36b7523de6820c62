/*
 * Scene references on the beetle model: the claw hit sampler, the claw trail endpoints and the
 * claw impact point.
 */
using UnityEngine;

public class LavaBeetleVisualReference : EnemyVisualReference 
{
	public CollisionSampler		ClawCollisionSampler;

	public Transform[] 			ClawTrailStartList;
	public Transform[] 			ClawTrailEndList;
	public Transform			ClawImpact;
}
