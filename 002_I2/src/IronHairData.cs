/*
 * Tunables for Iron Hair: FX assets, the damage-reduction amount and the damage-return percent.
 */
using System;
using FrimaEngine;

[Serializable]
public class IronHairData : PowerData
{
    public RData m_ActivateFX;
    public RData m_IronHairFX;
    public float m_DefenceMultiplier = 0.25f;
    public float m_AttackPowerPercentToReturn = 1.25f;
}
