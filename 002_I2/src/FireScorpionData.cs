/*
 * Scorpion tuning: effect references for claws, beam and tail bomb, plus timings in seconds.
 */
using UnityEngine;
using FrimaEngine;

public class FireScorpionData : EnemyData
{
    public RData m_AttackImpact;

    public RData m_FireBeam;

    public RData m_FireBeamCharge;

    public float m_FireBeamCooldown = 20.0f;

    public RData m_TailBombBall;

    public RData m_TailBombSmallImpact;

    public RData m_TailBombExplosion;

    public float m_BombCooldown     = 2.0f;

    public float m_BeamDmgInterval  = 0.2f;

    /// <summary>
    /// Used as a Slerp rate multiplier while the beam turns toward the target.
    /// </summary>
    public float m_BeamAngularSpeed = 2.5f;
}
