/*
 * Scene hooks: the throwing hand and the held dynamite model.
 */
using UnityEngine;

public class DynamiteScurrierVisualReference : EnemyVisualReference
{
    public Transform														RightHand;
	public GameObject														Dynamite;
}
