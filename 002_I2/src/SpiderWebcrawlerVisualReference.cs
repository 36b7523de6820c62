/*
 * Exposes the transform the web spider spits acid and web from.
 */
using UnityEngine;

public class SpiderWebcrawlerVisualReference : EnemyVisualReference 
{
	public Transform Mouth;
}
