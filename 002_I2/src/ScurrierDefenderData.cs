using FrimaEngine;
using UnityEngine;

/// <summary>
/// Times are in seconds, summed from Time.deltaTime; the range is in world units, compared with
/// Vector3.Distance.
/// </summary>
public class ScurrierDefenderData : EnemyData
{
    #region Data Fields

    /// <summary>
    /// Cooldown for Piercing Strike attack
    /// </summary>
    public float m_PiercingStrikeCooldown;

    /// <summary>
    /// Distance at which Globlin starts using Piercing Strike.
    /// </summary>
    public float m_PiercingAttackRange;

    /// <summary>
    /// Interval between strike damage ticks.
    /// </summary>
    public float m_StrikeDmgInterval;
    #endregion

    #region Particle Effects

    /// <summary>
    /// Particle effect instantiated when Globlin starts charging Piercing Strike.
    /// </summary>
    public RData m_PiercingStrikeCharge;

    /// <summary>
    /// Particle effect instantiated when Globlin releases Piercing Strike forward.
    /// </summary>
    public RData m_PiercingStrikeRelease;
    #endregion
}
