/*
 * Tuning for Ice Dragon: speed and attack modifiers, separate damage inputs for spike rise and
 * spike shatter, the effects it uses, and the delay before shatter damage.
 */
using FrimaEngine;

public class IceDragonData : PowerData {
	public float m_SpeedModifier = 0.25f;
	public float m_AttackModifier = 0.25f;

	public int m_SpikeRiseFlatBaseDamage = 10;
	public float m_SpikeRiseAttackPowerPercent = 90.0f;

	public int m_SpikeShatterFlatBaseDamage = 10;
	public float m_SpikeShatterAttackPowerPercent = 90.0f;

	public RData m_ColliderFX;
	public RData m_FX_IceSpikes;
	public RData m_TrailFX;
	public RData m_DragonFX;
	public RData m_CastEndFX;

	public float m_DelayForShatterDamage = 1.0f;
}
