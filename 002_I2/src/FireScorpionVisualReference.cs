/*
 * Scene anchors for the scorpion's eye beam, claw hits and tail bomb.
 */
using UnityEngine;

public class FireScorpionVisualReference : EnemyVisualReference
{
	public Transform Eye;

	public Transform Claws;

    public GameObject TailBomb;

	public CollisionSampler ClawCollisionSampler;
}
