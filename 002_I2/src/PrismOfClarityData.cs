/*
 * Serializable settings for the prism power: its FX handle, the damage inputs handed to the
 * prism's movers, and the activation sound.
 */
using System;

using FrimaEngine;

[Serializable]
public class PrismOfClarityData : PowerData {
    public RData m_PrismFX;

    public int m_BaseFlatDamage = 100;
    public float m_AttackPowerPercent = 2.75f;
    
    public string m_ActivationSOund = "Power_PrismOfClarity";
}
