/*
 * Settings for the disco power, read by DiscoFrenzyPower: effect assets, flat and ratio damage,
 * detection and hit ranges, projectile count, timing and geometry, and sound names. The values
 * here are defaults that the serialized data can change.
 */
using UnityEngine;
using FrimaEngine;

public class DiscoFrenzyData : PowerData
{
	public RData m_ActivateFx;
	public RData m_ProjectileFx;
	public RData m_ImpactFx;
	public int m_FlatDamage = 100;
	public float m_RatioDamage = 2f;
	public float m_DetectionRange = 5f;
	/// <summary>
	/// DiscoFrenzyPower spaces the drop points 360 / this many degrees apart; with 3, they sit 120
	/// degrees apart.
	/// </summary>
	public int m_ProjectileQuantity = 3;
	public float m_EffectDuration = 5f;
	public string m_BehaviorId = "Confused";
	public float m_ActivateFxAppearDuration = 1f;
	public float m_ImpactFxDuration = 1f;
	public float m_ProjectileDroppingTime = 0.5f;
	public float m_ProjectileDestroyDelay = 0.75f;
	public float m_ProjectileDistance = 4.5f;
	public float m_ProjectileStartingY = 10f;
	public float m_ProjectileHitRange = 3f;
	public float m_ExplosionHitRange = 2f;
	public float m_RaycastDistance = 100f;
	public string m_AppearSfx = "DiscoFrenzy_Appear_SFX";
	public string m_HitFloorSfx = "DiscoFrenzy_HitFloor_SFX";
	public string m_HitEnemySfx = "DiscoFrenzy_HitEnemy_SFX";
}
