/*
 * Tuning for the wild boar power: flat damage and multipliers passed to WildBoarEffect,
 * activation, hit and projectile FX, the weapon glow tint, and the sound fade time in seconds.
 */
using FrimaEngine;
using UnityEngine;

public class WildBoarData : PowerData
{
    public int m_FlatBaseDamage;
    public float m_SpeedMultiplier;
    public float m_AttackDamageMultiplier;
    public float m_CriticalDamageMultiplier;

    public RData m_ActivationFX;
    public RData m_LeftHitFX;
    public RData m_RightHitFX;
    public RData m_RightProjectiletFX;
    public RData m_LefttProjectiletFX;
    public Color m_WeaponFXColor = Color.white;

    public float m_SoundFadeTime = 1.0f;
}
