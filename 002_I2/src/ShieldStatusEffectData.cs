/*
 * Shield hit count that ShieldEffect passes to AddShieldEffect.
 */
using UnityEngine;

public class ShieldStatusEffectData : StatusEffectData 
{
	public float m_AmountOfHitToShield;
}
