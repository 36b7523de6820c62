/*
 * Holds the tunable values for the revive power: glow, revive and activation effects, the fraction
 * of health restored, the damage bonus and flat damage, the invulnerability time, and the shrink
 * speed.
 */
using System;
using FrimaEngine;

public class PhoenixBlazeData : PowerData
{
	public RData m_FXAaronSwordGlow;
	public RData m_FXClaySwordGlow;
    public RData m_FXAxlSwordGlow;
    public RData m_FXRevive;
	public RData m_FXActivate;
	
	public Single m_ResurectHealthPerc = 0.3f;
	public Single m_DamageBoost        = 0.15f;
	public Int32  m_FlatBaseDmg        = 25;
	public Single m_GlowDuration       = 5.0f;
	/// <summary>
	/// Scale units per second. At 3.333 the knight goes from scale 1 to 0 in about 0.3 seconds.
	/// </summary>
	public Single m_ShrinkSpeed        = 3.333f;
}
