/*
 * Tuning values read by VenomBitePower: FX references, explosion and poison damage inputs, the
 * spawn height, the bomb interval in seconds and the search radius for targets.
 */
using FrimaEngine;
using UnityEngine;

public class VenomBitePowerData : PowerData {

    public RData m_FX_Activate;
    public RData m_FX_VenomBall;
    public VenomBallData m_VenomBallData;
    public int m_VenomBallExplosionFlatBaseDamage = 10;
    public float m_VenomBallExplosionAttackPowerPercent = 10.0f;
    public float m_VenomBallHeight = 10.0f;
    public int m_PoisonDotBaseDamage = 10;
    public float m_PoisonAttackPowerPercent = 5.0f;
    public float m_PoisonBombFrequency = 0.5f;
    public float m_HitZoneRadius = 10.0f;
    public int m_VenomBallExplosionDamage = 10;

}
