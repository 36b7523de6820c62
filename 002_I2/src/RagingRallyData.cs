/*
 * Serializable settings for the raging rally power: FX handles, the range of heal particles per
 * hit, the share of damage healed, the hit color and its duration, and the particles' launch
 * force.
 */
using System;

using UnityEngine;

using FrimaEngine;


[Serializable]
public class RagingRallyData : PowerData {
    public RData FX_RaginRallyHealingParticles;
    public RData FX_RaginRallyAura;
    public RData FX_RagingRallyHeal;
    public RData FX_MajesticBenevolenceHeal;

    public int m_NbParticlesReleasedMax = 8;
    public int m_NbParticlesReleasedMin = 6;
    public float m_HealPercentage = 0.3f;
    public float m_RagingColorTime = 1.0f;

    public float m_ParticuleInitialForce = 0.3f;

    public Color m_RagingColor = Color.red;
}
