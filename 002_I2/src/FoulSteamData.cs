/*
 * Tuning for Foul Steam: FX references, the heal share, and the toxic trail's hit frequency,
 * duration and damage. m_StopEffectBeforeEnding is a time margin added to m_SteamDuration in the
 * power's countdown.
 */
using FrimaEngine;
using UnityEngine.Serialization;

public class FoulSteamData : PowerData
{
	public RData m_FX_MajesticBenevolence;
	public RData m_FX_FoulSteamCheese;
	public RData m_FX_FoulSteamIdle;
	public RData m_FX_FoulSteamToxicPerfume;
	public RData m_FX_SmokeTrail;
	public float m_HealPercentage = 0.2f;
	public float m_HitFrequency = 1f;
	public float m_SteamDuration = 8f;
	public int m_ToxicDotBaseDamage = 10;
	public float m_ToxicPerfumeAttackPowerPercent = 15.0f;
	public float m_StopEffectBeforeEnding = 20f;
}
