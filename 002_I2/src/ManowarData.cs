using FrimaEngine;

using UnityEngine;

/// <summary>
/// Tuning for the Manowar power: three effect references, paralysis duration, attack interval and
/// damage inputs.
/// </summary>
public class ManowarData : PowerData
{
	public RData m_SkyGlowFX;
	public RData m_ManowarFX;
	public RData m_ElectrocuteFX;
	public float m_ParalyzeDuration = 0.0f;
	public float m_AttackFrequence;
    public int m_FlatBaseDamage = 50;
    public float m_AttackPowerPercent = 3.0f;
}
