/*
 * Settings for the weapon-glow power: aura effect, glow colour, flat and percent damage boosts,
 * and a fade time.
 */
using UnityEngine;
using FrimaEngine;

public class MightinessData : PowerData
{
    #region Fields

    public RData m_FXAura;
    public Color m_WeaponFXColor = Color.yellow;
    public int m_ImproveDamageFlatBaseDamage = 10;
    public float m_ImproveDamageAttackPowerPercent = 0.9f;  
    public float m_FadeTimeBeforePowerEnding = 2f;

    #endregion
}
