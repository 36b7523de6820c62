/*
 * Tuning values for Flight of the Phoenix: motion curves, landing crack and smoke effects, hitzone
 * damage, cooldown and sampling interval, jump duration, radius and angle step, landing hit range,
 * effect durations, and the animation and sound names the power plays.
 */
using FrimaEngine;
using UnityEngine;

public class FlightOfThePhoenixData : PowerData
{
	public AnimationCurve m_JumpCurve;
	public AnimationCurve m_PositionCurve;
	public RData m_CrackFx;
	public RData m_SmokeFx;
	public int m_HitzoneFlatDamage = 50;
	public float m_HitzoneRatioDamage = 2.0f;
	public float m_HitzoneCooldown = 1.0f;
	public float m_JumpDuration = 0.75f;
	[HideInInspector]
	public float m_JumpMaxY = 10.0f;
	public float m_JumpRadius = 6.5f;
	public float m_AngleIncrementer = 10.0f;
	public float m_HitzoneAfterJump = 2.2f;
	public float m_HitzoneUpdateInterval = 0.25f;
	public float m_CrackFxDuration = 1.2f;
	public float m_SmokeFxDuration = 1.2f;
	public string m_JumpingAnimLinkage = "DragonStrike";
	public string m_ActivateSfxLinakge = "Power_FlightOfThePhoenix";
	public string m_LoopingSfxLinkage = "FlightOfThePhoenix_FireLoop_SFX";
	public string m_HitSfxLinkage = "FlightOfThePhoenix_HitEnemy_SFX";
}
