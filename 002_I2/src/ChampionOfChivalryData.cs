/*
 * FX, weapon glow color and the two critical bonuses for the chivalry buff power.
 */
using FrimaEngine;
using UnityEngine;

public class ChampionOfChivalryData : PowerData {
	public RData m_ActivateFX;
	public RData m_SwordsCrossedFX;
	public Color m_WeaponFXColor = Color.white;
	public float m_CritChanceModifier = 0.1f;
	public float m_CritDamageMultiplier = 0.25f;
}
