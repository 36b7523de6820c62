/*
 * FlameWreckData holds a flat damage of 25, an attack-power percentage and effect references for
 * each character's weapon, the impact, aura, hammer and fireball.
 */
using UnityEngine;
using FrimaEngine;

public class FlameWreckData : PowerData
{
    public int m_FlatDamage = 25;
    public float m_AttackPowerPercent = 0.5f;

    public RData m_AaronWeapFX;
    public RData m_LanceWeapFX;
    public RData m_ClayWeapFX;
    public RData m_MacyWeapFX;
    public RData m_AxelWeapFX;
    public RData m_ImpactFX;
    public RData m_AuraFX;
    public RData m_HammerFX;
    public RData m_FireBallFX;
}
