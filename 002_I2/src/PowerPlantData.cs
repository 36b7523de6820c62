/*
 * Serializable settings for the plant power: FX handles, bite damage inputs, bite range, cooldown
 * and splash radius, first-attack delay, and sound names.
 */
using System;

using UnityEngine;

using FrimaEngine;


[Serializable]
public class PowerPlantData : PowerData {
    public RData m_PlantFX;
    public RData m_SpawnFX;
    public RData m_GroundHitFX;
    public RData m_PlantHitFX;

    public int m_FlatBaseDmg = 50;
    public float m_AttackPowerPercent = 2.5f;

    public float m_BiteRange = 2.0f;
    public float m_AttackCooldown = 2.0f;
    public float m_AttackAoe = 1.0f;

    public float m_DelayBeforeFirstAttack = 0.3f;

    public string m_ActivationSound = "PowerPlant_SFX";
    public string m_HitSound = "PowerPlant_Hit_SFX";

    /// <summary>
    /// Filled in at runtime by PowerPlantPower.UnleashPower and used as the hitter of every bite.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster;
}
