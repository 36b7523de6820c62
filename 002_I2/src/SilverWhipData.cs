/*
 * Whip tuning: damage inputs, orbit radius, paralysis time, attack cooldown and range, a speed
 * modifier, and the effect asset.
 */
using FrimaEngine;

public class SilverWhipData : PowerData
{
	public	FrimaEngine.RData	m_SilverWhipFX;

	public	int					FlatBaseDamage;
	public	float				AttackPowerPercent;
	public	float				RotationRadius = 3.0f;
	public	float				Imobilize = 3.0f;
	public	float				AttackCooldown = 2.0f;
	public	float				AttackRange = 5.0f;
	public	float				SpeedModifierAttackPowerPercent = -1f;
}
