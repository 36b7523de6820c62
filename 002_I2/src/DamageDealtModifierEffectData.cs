/*
 * Settings read by DamageDealtModifier: dealt-damage multiplier, flat bonus and FX pool name.
 */
using UnityEngine;
using FrimaEngine;

public class DamageDealtModifierEffectData : StatusEffectData
{
	public float DamageMultiplier;
	public int m_FlatDamage;
	public string m_pool;
}
