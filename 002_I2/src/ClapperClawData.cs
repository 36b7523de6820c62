/*
 * Settings for the clapper claw: hit count, per-hit damage and the delay before the first slash.
 */
using FrimaEngine;

public class ClapperClawData : PowerData
{
    public RData m_FX_ClapperClaw_Activate;

    public RData m_FX_ClapperClaw_Hit;
    public RData m_FX_ClapperClaw_Slash;

    public int m_AmountOfHit = 5;
    public int m_FlatBaseDamagePerHit = 10;
    public float m_AttackPowerPercent_PerHit = 40;

    public float m_WaitingTimeBeforeSlash = 2.25F;
}
