/*
 * Tunable values for the stone burst power, read by StoneBurstPower: FX references, pulse count,
 * circle radius, blast size, damage, stun and timing.
 */
using UnityEngine;
using FrimaEngine;

public class StoneBurstData : PowerData 
{
	#region Class & Subclass Variables
	public RData m_ExplosionFX;
	public RData m_GroundPulseFX;
	public RData m_ActivationFX;

	public int m_FlatDamageExplosion 		= 100;
	public int m_NbOfPulses 				= 5;

	public float m_StunDuration 			= 4;
	public float m_ExplosionAttackPercent 	= 5f;
	public float m_ExplosionCooldown 		= 3;
	public float m_CircleRadius 			= 8;
	public float m_ExplosionDiameter 		= 2;
	public float m_PopAnimSpeedMultiplier	= 0.3f;

	#endregion

}
