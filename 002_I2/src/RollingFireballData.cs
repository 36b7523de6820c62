/*
 * Rolling Fireball settings: burn effect, zone hit rate, explosion damage and radius, burn status
 * length, rate and damage, and the ball's offset from its target.
 */
using FrimaEngine;
using UnityEngine;

public class RollingFireballData : PowerData
{
    public RData m_BurnFX;

    public float DamageFrequency;

    public float ExplosionAttackPowerPercent;

    public float ExplosionHitRadius;

    public float BurnEffectDuration;

    public float BurnEffectHitFrequency;

    public float BurnEffectHitAttackPowerPercent;

    public int m_ExplosionFlatBaseDamage = 10;

    public int m_BurnDotBaseDamage = 10;

    public Vector3 m_OffsetBall = new Vector3(0f, -0.5f, 0f);
}
