/*
 * Royal Brawl settings: activation and hit effects, heal ratio per tick, tick interval, and a
 * max-HP percent for the heal status.
 */
using FrimaEngine;
using UnityEngine;

public class RoyalBrawlData : PowerData
{
    public RData m_ActivateFX;

    public RData m_HitFX;

    public float m_RegenRatio = 0.02f;

    public float m_RegenFrequency = 1f;

    public float m_MaxHPPercent = 0.5f;
}
