/*
 * Soaring-eagle tuning: activation, eagle and target effects, attack cooldown, damage inputs, the
 * delay between marking a target and striking, and sound names.
 */
using FrimaEngine;

public class SoaringEagleData : PowerData
{
	public	FrimaEngine.RData	m_ActivationFX;
	public	FrimaEngine.RData	m_EagleFX;
	public	FrimaEngine.RData	m_TargetFX;
	public	float				m_AttackCoolDown = 2;
	public	int					m_FlatBaseDamage = 50;
	public	float				m_AttackPowerPercent = 3;
	public	float				m_TimeBetweenTargetAndAttack = 0.65f;
	public	string				m_ActivationSoundName = "SoaringEagle_SFX";
	public	string				m_HitSoundName = "SoaringEagle_Hit_SFX";
}
