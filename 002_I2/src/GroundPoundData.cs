/*
 * Ground pound tuning read by GroundPoundPower and GroundPoundExplosion; m_StunDuration is indexed
 * by the power's progression version.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class GroundPoundData : PowerData
{
    public float m_AttackPowerPercent = 10f;
    public int m_ExplosionFlatBaseDamage = 10;
    public float m_ExplosionRadius = 8f;
    public RData m_GroundPoundExplosion;
    public List<float> m_StunDuration;
    public float m_ExplosionDamageDelay = 0.25f;
}
