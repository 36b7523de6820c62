/*
 * Holds the effect reference, hit frequency and damage inputs that MightOfTheMagicianPower copies
 * into its status effect.
 */
using UnityEngine;
using FrimaEngine;

public class MightOfTheMagicianData : PowerData
{
    #region Fields

    public RData m_MightOfMagicianFX;

    public float HitFrequency = 0.5f;
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 2.0f;
    #endregion
}
