/*
 * Settings for the egg power: activation, chicken, explosion and red aggro effects, taunt and
 * explosion radii, explosion damage, and chicken, countdown and egg effect times.
 */
using UnityEngine;
using FrimaEngine;

public class EggOfDoomData : PowerData
{
	public RData m_FX_Activate;
	public RData m_FX_Chicken;
	public RData m_FX_Explosion;
	public RData m_FX_AggroRed;
	public float m_TauntRadius = 4f;
	public int m_ExplosionFlatBaseDamage = 10;
	public float m_ExplosionAttackPowerPercent = 250f;
	public float m_ExplosionRadius = 3f;
	public float m_ChickenDuration = 15f;
	public float m_CountDownExplosion = 5f;
	public float m_EggFXWaitingTime = 3f;
}
