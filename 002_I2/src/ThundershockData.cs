/*
 * Tuning for thundershock: an FX used only for the Aaron knight, and flat and percent values for
 * the weapon damage bonus.
 */
using FrimaEngine;
using UnityEngine;

public class ThundershockData : PowerData
{
	public RData m_AaronFX;

	public int m_WeaponDamageModifierFlatBaseDamage = 10;

	public float WeaponDamageModifier_AttackPowerPercent = 2f;

	public ThundershockData()
	{
	}
}
