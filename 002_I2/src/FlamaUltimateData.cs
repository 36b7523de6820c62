/// <summary>
/// Data for Flama Ultimate
/// </summary>
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;

/// <summary>
/// Serializable so each phase's list of actions can be edited as data.
/// </summary>
[Serializable]
public class FlamaUltimateAction
{
    /// <summary>
    /// Runtime countdown that GotoNextPhase resets and UpdateActions changes; it is hidden from the
    /// inspector.
    /// </summary>
    [HideInInspector]
    public float m_RemainingTime;
    public float m_TriggerInterval; // in seconds, 0 to disable
	public EFLAMA_ULTIMATE_ACTION m_ActionType;

    /// <summary>
    /// When non-empty, m_ActionType is ignored and an entry is picked at random each time the
    /// action triggers.
    /// </summary>
    public List<EFLAMA_ULTIMATE_ACTION> m_RandomActionType;
}

/// <summary>
/// Tuning values for the boss; distances are in world units and durations in seconds.
/// </summary>
public class FlamaUltimateData : EnemyData
{
    // FireHammer
    public RData m_FireHammerRData;
    /// <summary>
    /// IsAtSafeDistance flees only when the knight is at or within this distance.
    /// </summary>
    public float m_MinDistToFlee = 6;
    public float m_HammerLineDist = 10;
    /// <summary>
    /// Must be positive, because CreateFireHammerLine steps along the line by this amount.
    /// </summary>
    public float m_HammerLineSpacing = 1; // distance between two fire hammer particles
    public float m_HammerLineMultilineAngle = 30;
    public float m_HammerHitDelay = 0.75f;
    public float m_HammerMinDistFromKnight = 8;

    // HammerBomb
    public RData m_FireBombRData;
    public RData m_FireBombTelegraphRData;
    public RData m_FireBombBombRData;
    public float m_HammerBombExploseDelay = 4;
    public float m_HammerBombFallDistFromPlayer = 2;

    // Cyclone
    public RData m_FireCycloneRData;
    public float m_CycloneSpeed = 3;
    public float m_CycloneDuration = 3;
    public float m_CycloneStunDuration = 3;
    public float m_CycloneMinDistFromKnight = 8;

    // Ice Dragon
    public float m_IceDragonCircleRadius = 5;
    public float m_IceDragonCirclingDuration = 7;

    // Flying fires
    public RData m_FlyingFireHeadRData;
    public RData m_FlyingFireTrailRData;

    // Death
    public RData m_DeathBlazeBigRData;
    public RData m_DeathBlazeSmallRData;
    public RData m_DeathExplosionRData;

    // FlameWreck
    public RData m_FlameWreckHammerRData;
    public RData m_FlameWreckSwordRData;

    // SlimeBlast
    public float m_SlimeBlastRadius;
    public float m_SlimeBlastPostRainWaitDuration = 4;
    public Vector3 m_FlamaPositionFromCenter;
    public float m_SlimeBlastMinDistToAttack = 1.5f;

    /// <summary>
    /// Indexed by the current phase. Entries 1 and 2 also supply m_MaxHP as the health ratio below
    /// which ReceiveHit starts the phase change.
    /// </summary>
    public FlamaUltimatePhase[] m_Phases;
}
