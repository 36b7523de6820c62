/*
 * Serializable heal settings for HealEffect. They hold a flat Amount or a Percentage of MaxHP, and
 * Percentage wins when it is above 0. They also hold the tick interval and a percentage raise to
 * MaxHP.
 */
using System;
using UnityEngine;

[Serializable]
public class HealEffectData : StatusEffectData
{
    public int m_Amount;

    [Header("We use Percentage value to compute final heal amount if it is above 0, otherwise we use Amount value")]
    public float m_Percentage;
    public float m_Tick;
    public float m_MaxHPPercentModifier;

    public HealEffectData(int aAmount)
    {
        m_Amount = aAmount;
        m_Percentage = 0;
        m_MaxHPPercentModifier = 0;
    }

    public HealEffectData(float aPercentage)
    {
        m_Amount = 0;
        m_Percentage = aPercentage;
        m_MaxHPPercentModifier = 0;
    }

    /// <summary>
    /// Leaves m_Amount at its default of 0, so the heal comes from the percentage.
    /// </summary>
    public HealEffectData(float aPercentage, float aTick, float aMaxHPPercent = 0)
    {
        m_Percentage = aPercentage;
        m_Tick = aTick;
        m_MaxHPPercentModifier = aMaxHPPercent;
    }
}
