/*
 * Settings read by HasteEffect: the move speed change and the character it applies to.
 */
using UnityEngine;

public class HasteEffectData : StatusEffectData
{
	public float m_SpeedMultiplier;
	public CharacterController m_Target;

}
