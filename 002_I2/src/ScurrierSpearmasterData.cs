/*
 * Tunable settings for the spearmaster: effect resources for spear and strike, cooldowns in
 * seconds, and ranges in world units compared with Vector3.Distance.
 */
using FrimaEngine;

public class ScurrierSpearmasterData : EnemyData
{
    public RData m_Spear;
    public RData m_PiercingStrikeCharge;
    public RData m_PiercingStrikeRelease;
    public RData m_SpearImpact;
    public float m_PiercingStrikeCooldown = 10.0f;
    public float m_ThrowSpearCooldown = 3.0f;
    public float m_PiercingAttackRange = 5.0f;
    public float m_ThrowSpearRange = 20.0f;
    /// <summary>
    /// Seconds between damage ticks during the strike window.
    /// </summary>
    public float m_StrikeDmgInterval = 0.2f;
    public float m_MinTargetDistToFlee = 10f;
}
