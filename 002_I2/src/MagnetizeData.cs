/*
 * Holds the settings for the Magnetize power: activation and pull-trail FX, stun length and
 * radius, impact damage as a flat value plus an attack percent with an extra percent per pulled
 * enemy, and attraction force and radius.
 */
using FrimaEngine;

public class MagnetizeData : PowerData
{
    public RData m_FX_Activate;
    public RData m_FX_PullTrail;
    public float m_StunnedDuration = 3.0f;

    public int m_ImpactFlatBaseDamage = 10;
    public float m_ImpactAttackPowerPercent = 50.0f;
    public float m_ImpactByEnemyPulledPercent = 25.0f;
    public float m_AttractionForce = 0.05f;
    public float m_AttractionRadius = 6.9f;
    public float m_StunnedRadius = 7.0f;
}
