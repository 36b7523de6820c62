/*
 * Holds the settings for MagmaBurstPower: FX assets, explosion and burn damage each as a flat
 * value plus an attack percent, pulse count, ring radius, hit range, explosion delay and burn tick
 * interval.
 */
using FrimaEngine;

public class MagmaBurstData : PowerData
{
    public RData m_ExplosionFX;
    public RData m_GroundPulseFX;
    public RData m_ActivationFX;
    public RData m_GroundBurnFX;

    public int m_FlatDamageExplosion = 100;
    public int m_FlatDamageBurn = 25;

    public int m_NbOfPulses = 5;

    public float m_ExplosionAttackPercent = 5f;
    public float m_BurnAttackPercent = 1f;
    public float m_ExplosionCooldown = 3f;
    public float m_CircleRadius = 8f;
    public float m_ExplosionDiameter = 2f;
    public float m_TickFrequency = 1f;
}
