/*
 * Holds Starfall's tunable values: the aura, meteor and explosion FX, the damage inputs, the aura
 * range and the star spawn interval.
 */
using UnityEngine;
using FrimaEngine;

public class StarfallData : PowerData
{
    public RData m_AuraFX;
    public RData m_MeteorFX;
    public RData m_ExplosionFX;
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 40;
    public int m_AuraRange = 3;
    public float m_StarSpawnCD = 2f;

    public StarfallData() { }
}
