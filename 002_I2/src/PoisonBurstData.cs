/*
 * Serializable tuning values for the poison burst power: explosion damage inputs, poison strength
 * and duration, pulse count and radii, splash delay, and the FX handles the power plays.
 */
using System;

using FrimaEngine;


[Serializable]
public class PoisonBurstData : PowerData
{
    /////////////////// EXPLOSION PARTS ////////////////
    public int m_ExplosionFlatBaseDamage = 10;
    /// <summary>
    /// PoisonBurstPower negates m_SpeedModifierAttackPowerPercent to make the slow multiplier, but
    /// passes m_AttackModifierAttackPowerPercent on unchanged.
    /// </summary>
    public float m_ExplosionAttackPowerPercent = 500.0f;
        
    /////////////////// POISON PARTS ///////////////////
    public float m_SpeedModifierAttackPowerPercent = 20.0f;
    public float m_AttackModifierAttackPowerPercent = 20.0f;
    public float m_PoisonDuration;
    
    /////////////////// ACTIVATION PARTS ////////////////
    public int m_NbPulses = 5;
    public float m_PulseRadius;
    public float m_TimeBeforeSplash = 0.5f;
    public float m_ExplosionRadius;

    /////////////////// FXs /////////////////////////////
    public RData m_FXSplash;
    public RData m_FXActivate;
    public RData m_FXPulse;
    public RData m_FXPoison;
}
