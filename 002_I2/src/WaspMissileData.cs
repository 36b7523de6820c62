/*
 * Tuning for WaspMissilePower and Wasp: FX references, the wasp cap and spawn interval in seconds,
 * targeting range, flight time and hover offset radius, hit and poison damage inputs, poison
 * timing and chance, and explosion lifetime.
 */
using FrimaEngine;
using UnityEngine;

public class WaspMissileData : PowerData
{
    public RData m_FXActivate;
    public RData m_FXWasp;
    public RData m_FXExplosion;

    public int m_MaxProjectileCount = 8;
    public float m_WaspSpawnRate = 2.0f;
    public float m_WaspDuration = 20.0f;
    public float m_PowerRange = 10.0f;

    public float m_ProjectileAttackDuration = 0.75f;
    public float m_ProjectilMinDistanceOffset = 2.0f;
    public float m_ProjectilMaxDistanceOffset = 4.0f;

    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = .5f;
    public int m_PoisonDotBaseDamage = 10;
    public float m_PoisonAttakPowerPercent = .5f;


    public float m_PoisonDuration = 5.0f;
    public float m_PoisonFrequency = 1.0f;
    /// <summary>
    /// After PowerUtil.GetEffect, this is compared with a roll from 0 to 1, so 0.5 succeeds about
    /// half the time.
    /// </summary>
    public float m_PoisonChanceToApplied = 0.5f;
    public float m_ExplosionDuration = 1.5f;
    public float m_FadeTimeBeforePowerEnding = 1.0f;
}
