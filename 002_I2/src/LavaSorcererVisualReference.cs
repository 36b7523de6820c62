/*
 * Scene references for the sorcerer; bolts and heal effects spawn at mProjectileSpawn.
 */
using FrimaEngine;
using UnityEngine;

public class LavaSorcererVisualReference : EnemyVisualReference
{
	public CollisionSampler mDistanceCollisionSampler;
	public Transform mProjectileSpawn;
}
