/*
 * Exposes the transform the acid spider spits from.
 */
using UnityEngine;


public class SpiderGoblinVisualReference : EnemyVisualReference 
{
	public Transform Mouth;
}
