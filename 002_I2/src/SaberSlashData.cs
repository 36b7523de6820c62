/*
 * Tuning for the saber power: damage, time between attacks, search range, orbit shape, effect
 * duration and the sound names played by the power and its animation.
 */
using UnityEngine;
using FrimaEngine;

// --------------------------------------------------------
//SaberSlash Data
//--------------------------------------------------------

public class SaberSlashData : PowerData
{
	public RData m_SaberFX;
	public RData m_HitFX;

	public int m_FlatDamage = 100;
	public float m_DamageRatio = 4f;
	
	public float m_Cooldown = 2f;
	public float m_AttackRange = 10f;
	
	public float m_RevolutionRadius = 6f;
	/// <summary>
	/// Degrees added per second to the orbit angle.
	/// </summary>
	public float m_RevolutionSpeed = 2f;
	
	public float m_HitFXDuration = 1f;
	public float m_DisappearDuration = 2f;
	
	public string m_AppearSFXLinkage = "SaberSlash_Appear_SFX";
	public string m_HitSFXLinkage = "SaberSlash_Hit_SFX";
	public string m_LoopingSFXLinkage = "SaberSlash_Looping_SFX";
	public string m_DisappearSFXLinkage = "SaberSlash_Disappear_SFX";
}
