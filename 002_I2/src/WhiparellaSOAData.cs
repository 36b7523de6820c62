/*
 * Effect resources, venom bite settings and timings for the SOA boss; cooldowns are in seconds, 3
 * for the whip strike and 12 for the venom bite.
 */
using UnityEngine;
using FrimaEngine;

public class WhiparellaSOAData : WhiparellaData
{
    public RData m_WhipStrike;
    public RData m_WhipStrikeImpact;
    public RData m_WhipStrikeAnticipation;
    public RData m_ShieldOfAbsorbtionFX;
    
    public VenomBiteData m_VenomBiteData;

    public float m_WhipStrikeCooldownTime = 3f;
    public float m_WhipStrikeFXDuration = 5f;

    public float m_VenomBiteCooldownTime = 12f;
}
