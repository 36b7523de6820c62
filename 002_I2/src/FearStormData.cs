using FrimaEngine;
using UnityEngine;

/// <summary>
/// Fear storm data class for holding all the needed data.
/// </summary>
[System.Serializable]
public class FearStormData
{
    /// <summary>
    /// Fear gathering.
    /// </summary>
    public RData m_GatheringFX;

    /// <summary>
    /// Blast effect.
    /// </summary>
    public RData m_BlastWaveFX;

    /// <summary>
    /// Arrow prefab.
    /// </summary>
    public RData m_Arrow;

    /// <summary>
    /// Orb prefab.
    /// </summary>
    public RData m_Orb;

    /// <summary>
    /// Orb count.
    /// </summary>
    public int m_OrbCount;

    /// <summary>
    /// Fear storm arrow datas.
    /// </summary>
    public FearStormArrowData m_FearStormArrowData;

    /// <summary>
    /// Fear storm orb datas.
    /// </summary>
    public FearStormOrbData m_FearStormOrbData;

    /// <summary>
    /// Fear storm cooldown time.
    /// </summary>
    public float m_FearStormCooldownTime = 30f;

    /// <summary>
    /// Fear Storm wave count.
    /// </summary>
    public int m_FearStormWaveCount = 4;

    /// <summary>
    /// Delay of anticipation between fearstorm animation and executing the attack.
    /// </summary>
    public float m_AnticipationDelay = 2f;

    /// <summary>
    /// Delay between each attack.
    /// </summary>
    public float m_DelayBetweenAttacks = 1f;

    /// <summary>
    /// Fatigue cooldown time.
    /// </summary>
    public float m_FatiguedCooldownTime = 5f;

    /// <summary>
    /// Orb range.
    /// </summary>
    public float m_OrbRadius = 5f;

    /// <summary>
    /// Blast wave fx duration.
    /// </summary>
    public float m_BlastWaveFXDuration = 5f;
}
