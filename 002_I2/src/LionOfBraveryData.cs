/*
 * Holds the settings for LionOfBraveryPower: FX assets, the sound fade length, and the flat
 * damage, critical and damage multipliers and weapon glow colour used for the lion buff.
 */
using UnityEngine;
using FrimaEngine;

public class LionOfBraveryData : PowerData
{
    public RData m_LionFX;
    public RData m_AaronFX;
    public RData m_AxlFX;
    public RData m_ClayFX;
    public RData m_LanceFX;
    public RData m_MacyFX;

    public float m_SoundFadeTime = 1f;

    public int m_FlatBaseDamage;

    public float m_CriticalMultiplier;
    public float m_DamageMultiplier;

    public Color m_WeaponFXColor = Color.green;

    public CharacterController m_Target;
}
