/*
 * Holds the settings of the Banana Bomb power: its effect and banana prefabs, the damage, the
 * healing share, the explosion radius and the sky glow time.
 */
using UnityEngine;
using FrimaEngine;

public class BananaBombData : PowerData 
{
    public RData m_SkyGlow;
    public RData m_GiantBanana;
    public RData m_GiantExplosion;
    public RData m_BananaObj;
    public RData m_SmallExplosion;

    public int m_BananaBombFlatBaseDamage = 10;
    public float m_BananaBombAttackPowerPercent = 100;
    /// <summary>
    /// This share is split over the five small bananas, each healing a fifth of it.
    /// </summary>
    public float m_BananaBombHealingPerc = 0.15f;
    public float m_ExplosionRadius = 5f;
    public float m_SkyGlowDuration = 3f;
}
