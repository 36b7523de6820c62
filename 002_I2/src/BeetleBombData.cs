/*
 * Tuning values for the beetle bomb: effect references, spawn offset from the caster's visual
 * parent, stage timers, beetle speed, explosion radius and damage inputs.
 */
using UnityEngine;
using FrimaEngine;

public class BeetleBombData : PowerData
{
	public RData BeetleBombFX;
	public RData ActivateFX;
	public RData ActivateOutFX;
	public RData ExplodeFX;
	public RData SpawnFX;
	public RData MarkerFX;

	public Vector3 SpawnLocalPos; 
	public float ActivateTimer = 2f;
	public float BeetleAppearTime = 0.8f;
	public float WaitGoAttackTimer = 3f;
	public float ExplodeTimer = 4f;
	public float MoveSpeed = 1f;
	public float ExplosionRadius = 3f;
	public int FlatBaseDamage = 100;
	public float AttackPowerDamagePercent = 11.25f;
}
