/*
 * Holds the tuning for LightBurstPower: its effect assets, explosion damage as a flat value plus
 * an attack percent, pulse count, blind duration, ring radius, hit range, timing and sound names.
 */
using FrimaEngine;

public class LightBurstData : PowerData
{
    public RData m_ExplosionFX;
    public RData m_GroundPulseFX;
    public RData m_ActivationFX;

    public int m_FlatDamageExplosion = 75;

    public int m_NbOfPulses = 5;

    public float m_BlindDuration = 4.0f;
    public float m_BlindMissChance = 0.2f;
    public float m_ExplosionAttackPercent = 7.5f;
    public float m_ExplosionCooldown = 3f;
    public float m_CircleRadius = 8f;
    public float m_ExplosionDiameter = 2f;

    public string m_ActivationSound = "Power_MagmaBurst";
	public string m_ExplosionSound = "MagmaBurst_Explosion";
}
