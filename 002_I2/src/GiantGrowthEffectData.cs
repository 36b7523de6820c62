/*
 * Settings read by GiantGrowthEffect: speed, damage, defence and scale factors, and the character
 * to resize.
 */
using UnityEngine;

public class GiantGrowthEffectData : StatusEffectData
{

	public float m_SpeedMultiplier;
	public float m_MoveSpeedMultiplier;
	public float m_DamageMultiplier;
	public float m_DefenseMultiplier;
	public float m_ScaleMultiplier;
	public CharacterController m_Target;

}
