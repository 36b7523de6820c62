/*
 * Explosion fuse and radius that FieryGoblin hands to SetupExplosion.
 */
using UnityEngine;

public class FieryGoblinData : EnemyData
{
	public float ExplosionDelay		= 3;
	public float ExplosionRadius	= 2;
}
