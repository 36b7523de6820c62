/*
 * Holds the settings for Mace Rain: FX assets, per-mace damage as a flat value plus an attack
 * percent, mace count, impact radius, stun length and the diameter of the drop zone.
 */
using FrimaEngine;

public class MaceRainData : PowerData
{
    public RData m_Maceball;
    public RData m_Activate;
    public RData m_impactFX;

    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 35.0f;

    public int m_MaceCount = 5;

    public float m_HitZoneRadius = 2.0f;
    public float m_StunDuration = 3.0f;
    public float m_RainDiameter = 6.0f;
}
