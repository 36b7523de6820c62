/*
 * Settings for the blade of bravery: the fraction of damage dealt that is healed, and its effects.
 */
using UnityEngine;
using FrimaEngine;

public class BladeOfBraveryData : PowerData
{
	public float HealPercentage = 0.3f;
	public RData m_ImpactFX;
	public RData m_HealFX;
	public RData m_ClayGlowFX;
	public RData m_AxlGlowFX;
	public RData m_AaronGlowFX;
}
