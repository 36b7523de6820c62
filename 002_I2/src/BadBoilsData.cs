/*
 * Holds the tunable settings of the Bad Boils power: pooled element and effects, how many boils
 * drop and how far from the caster, the explosion radius and timings, hit and poison damage, and
 * the sound names.
 */
using FrimaEngine;
using FrimaTools;
using UnityEngine;

public class BadBoilsData : PowerData
{
    public RData m_ElementObj;
    public RData m_ActivateFX;
    public RData m_ExplosionFX;
    public RData m_ElementFx;

    /// <summary>
    /// This is the number of boils spread evenly around the caster; the power also counts
    /// explosions against it to know when all have gone off.
    /// </summary>
    public int m_DropQuantity = 5;
    public int m_HitFlatDamage = 50;
    public float m_HitPercentDamage = 5f;
    public int m_PoisonFlatDamage = 25;
    public float m_PoisonRatioDamage = 1f;
    public float m_PoisonFrequency = 1.0f;
    public float m_PoisonDuration = 5.0f;
    public float m_MinSpawnDistance = 5f;
    public float m_MaxSpawnDistance = 7.5f;
    public float m_ExplosionAOE = 2.8f;
    public float m_ActivateFXDuration = 5f;
    /// <summary>
    /// This is the time in seconds a boil stays inert before its collider can detect anything.
    /// </summary>
    public float m_ElementSpawnDuration = 2.8f;
    public float m_ExplosionMaxSizeTime = 0.5f;
    public float m_ExplosionDisappearTime = 0.85f;
    public string m_EmergesSFXLinkage = "BadBoils_Emerges_SFX";
    public string m_ExplodesSFXLinkage = "BadBoils_Explodes_SFX";
}
