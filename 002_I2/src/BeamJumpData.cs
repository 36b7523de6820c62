/*
 * Tuning values for the beam jump power: target range, damage inputs, chain tick interval, charge
 * delay, effects and the trail's movement speed.
 */
using UnityEngine;
using FrimaEngine;

public class BeamJumpData : PowerData
{
	public float m_PowerRange;
	public int m_FlatBaseDamage = 100;
	public float m_AttackPowerPercent = 5f;
	public float m_PowerSpeed = .5f;
	public float m_WaitingTimeBeforePowerIsCharged = .25f;

	public RData m_FXActivate;
	public RData m_FXExplode;
	public RData m_FXTakeOff;
	public RData m_FXTrail;
	public float m_TrailSpeed = 0.55f;
}
