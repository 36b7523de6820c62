/*
 * Tunable values for a power: three effect references, defense and speed multipliers, two delays,
 * and a per-axis scale multiplier and scale speed.
 */
using UnityEngine;
using FrimaEngine;

public class MinifySurpriseData : PowerData
{
    #region Fields

    public RData m_ActivationFX;
    public RData m_BlueGlowFX;
    public RData m_WarningWavesFX;

    public float m_DefenseMultiplier = 0.2f;
    public float m_SpeedMultiplier = 0.2f;
    public float m_DelayBeforeShrinkAndGrowth = 0.5f;
    public float m_WarningSpawnDelay = 0.2f;
    public Vector3 m_ScaleMultiplier = new Vector3(0.5f, 0.5f, 0.5f);
    public Vector3 m_ScaleSpeed = new Vector3(0.1f, 0.1f, 0.1f);

    #endregion
}
