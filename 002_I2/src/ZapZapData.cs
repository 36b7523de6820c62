/*
 * Zap Zap settings: damage percent, trap, gate and hit FX, gate fade time, paralysis and gate
 * durations.
 */
using FrimaEngine;

public class ZapZapData : PowerData
{
	public float    m_ZapZap_AttackPowerPercent = 6f;
	public RData    m_ZapZap;
	public RData    m_ZapZap_ElectricGate;
	public RData    m_ZapZap_Hit;
	public float    m_GateFXFadeAt;
	public float    m_ParalyzedDuration = 5f;
	public float    m_GateFXDuration    = 5f;
}
