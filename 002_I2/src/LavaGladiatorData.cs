/*
 * Tuning for the gladiator: war cry FX, radius, buff duration and multiplier, cooldown in seconds,
 * and attack turn rate.
 */
using UnityEngine;
using FrimaEngine;

public class LavaGladiatorData : EnemyData
{
    public RData m_WarCryFireAura;
    public RData m_WarCryImpact;
    public RData m_WarCrySpinningAura;

    public float m_WarCryRange = 10;
    public float m_WarCryDuration = 10;
    public float m_WarCryDamageMultiplier = 0.25f;
    public float m_WarCryCooldown = 20;

    public float m_AttackMaxAngularSpeed = 20;
}
