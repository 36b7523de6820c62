/*
 * Tunable values for the anvil power: effect references, flat damage, delays, glow speed,
 * knockback, explosion radius, and attack-power modifiers for explosion and shockwave.
 */
using UnityEngine;
using FrimaEngine;

public class AnvilOfTroubleData : PowerData
{
    public RData m_ActivateFX   = null;
    public RData m_StrikeFX     = null;

    public int m_FlatBaseDamage = 100;

    public float m_AnvilFallDelay   = 0.5f;
    public float m_HammerDelay      = 1.5f;
    public float m_ExplosionDelay   = 4.5f;
    public float m_AnvilGlowSpeed   = 3.0f;
    public float m_KnockbackForce   = 20.0f;
    public float m_ExplosionRadius  = 6.0f;

    public float m_ExplosionAPModifier  = 7.5f;
    public float m_ShockwaveAPModifier  = 3.0f;
};
