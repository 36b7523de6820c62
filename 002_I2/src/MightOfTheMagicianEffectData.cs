/*
 * Damage per hit, hit interval and fire FX for MightOfTheMagicianEffect.
 */
using UnityEngine;
using FrimaEngine;

public class MightOfTheMagicianEffectData : StatusEffectData
{
    public int m_Damage;
    public float m_HitFrequency;

    public RData m_MightOfMagicianFX;
}
