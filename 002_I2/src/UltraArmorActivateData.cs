/*
 * Tuning for the ultra armor activation: FX references and timings, a chain count, hit and bounce
 * damage values, a damage reduction ratio, and sound linkage names.
 */
using FrimaEngine;
using UnityEngine;

public class UltraArmorActivateData : PowerData
{
	public RData m_ActivateFX;

	public RData m_HitFX;

	public RData m_GateFX;

	public int m_MaxChainCount = 5;

	public float m_Cooldown = 2f;

	public float m_AttackFXDelay = 0.25f;

	public float m_KillListDelay = 1.5f;

	public float m_HitFXDuration = 1.2f;

	public float m_HitFXFadeAt = 1f;

	public float m_GateFXDuration = 1.2f;

	public float m_GateFXFadeAt = 1f;

	public int m_HitFlatDamage = 100;

	public float m_HitterRatioDamage = 1.75f;

	public int m_BounceFlatDamage = 50;

	public float m_BounceRatioDamage = 1.25f;

	/// <summary>
	/// Negative ratio, used as the damage reduction value.
	/// </summary>
	public float m_DamageReductionRatio = -0.15f;

	public string m_LightingActivateLoopSFXLinkage = "UltraArmorActivate_Activate_SFX";

	public string m_LightingHitEnemySFXLinkage = "UltraArmorActivate_HitEnemy_SFX";

	public UltraArmorActivateData()
	{
	}
}
