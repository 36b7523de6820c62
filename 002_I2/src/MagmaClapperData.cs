/*
 * Tuning values and FX assets read by the magma clapper and its projectiles.
 */
using UnityEngine;
using FrimaEngine;

public class MagmaClapperData : EnemyData
{
    #region Public Variables

    public float MagmaSpitTrailDuration;

    /// <summary>
    /// Balls per eruption, compared against an int counter.
    /// </summary>
    public float MagmaEruptionAmountOfBalls;

    public float MagmaEruptionCooldown;
    #endregion

    #region Particle Effects
    public RData m_MagmaBall;
    public RData m_MagmaBallFloor;
    public RData m_MagmaEruptBall;
    public RData m_MagmaEruptImpact;
    public RData m_MagmaEruptSmoke;
    #endregion
}
