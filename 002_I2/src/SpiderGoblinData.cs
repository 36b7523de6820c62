/*
 * Holds the acid spider's puddle timing and its attack cooldown range.
 */
using UnityEngine;

public class SpiderGoblinData : EnemyData
{
	public float AcidPuddleHitFrequency;
	public float AcidPuddleDuration;
	public float MinAttackCooldown;
	public float MaxAttackCooldown;
}
