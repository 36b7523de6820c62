/*
 * Per-egg settings; ChickenPowerPower creates one per drop, fills in the explosion effect and
 * radius, and uses m_EggHeight as the spawn height.
 */
using FrimaEngine;
using UnityEngine;

[System.Serializable]
public class ChickenPowerEggData
{
    [FrimaTip("Vfx Explosion")]
    public RData m_Explosion;
    public float m_ExplosionDuration = 8f;
    public float m_ExplosionRadius = 1f;

    [FrimaTip("Config Egg")]
    public float m_EggHeight = 10f;
    public float m_EggDuration = 25f;
    public bool m_UseGravity = true;
    public float m_EggSpeed = 10f;
}
