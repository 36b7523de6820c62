/*
 * Tuning for toxic sting: FX references, spawn offset and phase timers, movement and attack range,
 * and hit and poison damage values.
 */
using FrimaEngine;
using UnityEngine;

public class ToxicStingData : PowerData
{
	public RData ToxicSting;

	public RData ActivateFX;

	public RData ActivateOutFX;

	public RData SpawnFX;

	public RData GlowFX;

	public Vector3 SpawnLocalPos;

	/// <summary>
	/// Delay between activation and the spawn FX.
	/// </summary>
	public float ActivateTimer = 2f;

	public float ScorpionAppearTimer;

	public float WaitGoAttackTimer;

	/// <summary>
	/// The walk length is derived from the power duration, not from this field.
	/// </summary>
	public float DisappearTimer;

	public float MoveSpeed;

	public int HitFlatDamage = 75;

	public int PoisonFlatDamage = 50;

	public float HitPercentDamage = 1.5f;

	public float PoisonRatioDamage = 0.5f;

	public float PoisonFrequency = 1f;

	public float PoisonDuration = 10f;

	/// <summary>
	/// Used as the slow multiplier for the poison duration.
	/// </summary>
	public float SpeedModifierAttackPowerPercent = -0.1f;

	public float AttackDistance = 3f;

	public ToxicStingData()
	{
	}
}
