/*
 * Bonus values and target read by LionOfBraveryEffect.Init.
 */
using UnityEngine;

public class LionOfBraveryEffectData : StatusEffectData
{
    public float m_CriticalMultiplier;
    public float m_DamageMultiplier;
    public int m_FlatBaseDamage;
    public CharacterController m_Target;
}
