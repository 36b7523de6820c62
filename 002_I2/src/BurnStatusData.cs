/*
 * Burn settings: interval, damage per hit, colour, FX and pool name.
 */
using FrimaEngine;

public class BurnStatusData : StatusEffectData
{
	public float	HitFrequency;
	public int		DamagePerHit;
	public EPowerColor 	m_DamageColor;
	public FrimaEngine.RData	BurnFX;
	public string	PoolName = "CombatGeneric";
}
