/*
 * Settings for the boomerang throw: effects, flat and attack-based damage, hit radius, range,
 * spawn offset, return speed and ellipse width.
 */
using UnityEngine;
using FrimaEngine;

public class BoomerangData : PowerData
{	
	public RData m_BoomerangFX;
	public RData m_ActivateFX;
	public RData m_ImpactFX;
	public RData m_ReturnFX;

	public int m_FlatDamage = 20;
	public float m_AttackPowerPercent = 6.25f;
	public float m_BoomerangRadius = 2f;
	public float m_BoomerangRange = 3f;
	public float m_SpawnOffset = 1.5f;
	public float m_BoomerangSpeed = 5f;
	public float m_ElipseWidth = 2f;
	
	/// <summary>
	/// Set on each cast so the projectile can find the caster.
	/// </summary>
	[HideInInspector] public CharacterController m_Caster;
}
