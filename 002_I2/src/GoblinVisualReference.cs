/*
 * Holds the collision sampler Goblin uses for contact checks and hits.
 */
using UnityEngine;

public class GoblinVisualReference : EnemyVisualReference 
{
	public CollisionSampler CollisionSampler;
}
