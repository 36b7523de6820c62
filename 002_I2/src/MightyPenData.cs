/*
 * Settings shared by the pen power, its holder and each pen: effect references, orbit radius and
 * speed, debuff strength and length, detection range, attack cooldown and sound names.
 */
using UnityEngine;
using FrimaEngine;

public class MightyPenData : PowerData
{
    #region Fields

    public RData m_PenFX;
    public RData m_ExplosionFX;
    public RData m_AuraFX;
    public RData m_VulnerabilityEffectFX;

    public float m_RotationRadius = 2.0f;
    public float m_RotationAroundPlayerSpeed = 5f;
    public float m_ColorResistanceReductionPercent = 2.0f;
    public float m_DebuffDuration = 10.0f;
    public float m_SpaceBetweenPens = 2f;
    public float m_EnemyDetectionRange = 3.0f;
    public float m_AttackCooldown = 1.0f;
    public float m_SoundFadeTime = 1.0f;

    public string m_ActivationSound = "Power_MightyPen";
    public string m_AttackSound = "Power_MightyPen";
    public string m_AppearLoopSfxLinkage= "MagicLoop_Sfx";
    public float m_LoopSfxWaitingTime = 1.0f;

    /// <summary>
    /// Filled in by MightyPenPower when the power is unleashed. The holder and pens read it for
    /// positions and debuffs.
    /// </summary>
    [HideInInspector]
    public  CharacterController m_Caster;
    #endregion
}
