/*
 * Settings read by ReceivedDamageModifierEffect; the FX comes from the CombatGeneric pool unless
 * PoolName is changed.
 */
using UnityEngine;
using FrimaEngine;

public class ReceivedDamageModifierEffectData :StatusEffectData
{
	public int mFlatDamage;
	public float DamageReduction;
	public RData VulnerabilityFX;
	public string PoolName = "CombatGeneric";
}
