/*
 * Tunable settings for the clover power: damage and recharge values passed into status effects on
 * the caster, timings for its visual and UI effects, the effect assets it spawns, and the names of
 * its rise, ambient and hit sounds.
 */
using UnityEngine;
using FrimaEngine;

public class CloverOfMisfortuneData : PowerData
{
	public int m_FlatDamage;

	/// <summary>
	/// These two values are copied unchanged into the status effect data by the power, while
	/// m_RechargeModifier first goes through GetEffect.
	/// </summary>
	public float m_DamageReduction = -1f;
	public float m_DamageMultiplier = -1f;
	public float m_RechargeModifier = 2f;

	public float m_FxHitDuration = 5f;
	public float m_SFX_AmbientFadeIn = 0.5f;
	public float m_FXRiseDuration;
	public float m_FxLerpMinDuration = 1f;
	public float m_FxLerpMaxDuration = 2f;
	public float m_FxUIDynamicAppearDuration = 0.3f;
	public float m_FxUIDynamicTimeOffset = 0.1f;
	public float m_FxUIExplodeDuration = 0.3f;
	public float m_FxUICooldown = 0.3f;

	public RData m_FxRise;
	public RData m_FxImpact;
	public RData m_FxUIDynamic;
	public RData m_FxUIExplode;

	public string m_SFX_Rise_Linkage = "CloverOfMisfortune_Rise_SFX";
	public string m_SFX_Ambient_Linkage = "CloverOfMisfortune_Ambient_SFX";
	public string m_SFX_Hit_Linkage = "CloverOfMisfortune_Hit_SFX";
}
