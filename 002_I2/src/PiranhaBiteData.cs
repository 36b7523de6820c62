/*
 * Holds the tunable values for the piranha bite: damage values, durations, the spawn distance
 * ahead of the caster, the downward raycast length, the stun seconds, and piranha count and
 * frequency.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class PiranhaBiteData : PowerData
{
    #region Fields
    public float PiranhaAttackPowerPercent;
	public Int32 m_PiranhaFlatBaseDamage = 10;
	public Single ParalyzeDuration       = 7f;
    /// <summary>
    /// Units ahead of the caster's facing where the puddle is aimed.
    /// </summary>
    public Single m_SpawningDistance     = 4.0f;
    public Single m_RaycastDistance      = 2.0f;
    public Single m_StunDuration         = 2.0f;

    public Int32 PiranhaCount;
    public float PiranhaFrequency;
    #endregion
}
