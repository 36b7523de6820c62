/*
 * Tunable values for the stronghold of resolution power: activation and impact FX, aura range,
 * attack cooldown, damage and fade-out start time.
 */
using UnityEngine;
using FrimaEngine;

public class StrongholdOfResolutionData : PowerData
{
    #region Class & Subclass Variables
    public RData m_FX_Activate;
    public RData m_FX_Impact;

    public float m_AuraRange 		    = 6.5f;
    public float m_AttackCooldown 	    = 3;
    public int m_FlatBaseDamage 		= 10;
    public float m_AttackPowerPercent 	= 55;
    public float m_FadeoutStartTime 	= 5;
    #endregion
}
