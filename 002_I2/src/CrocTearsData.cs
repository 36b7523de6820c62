/*
 * Settings read by the croc tears power, hitzone and attack: effect assets, the attack sound name,
 * damage and paralysis values, and spawn distances and delays.
 */
using FrimaEngine;

public class CrocTearsData : PowerData
{
    public string m_Attack_SFX_Linkage;

	public RData m_FX_Activate;
	public RData m_FX_Splash;
	public RData m_FX_Croc;

	public float m_AttackCoolDown = 3f;
	public float m_ParalyzeDuration = 4f;
	public int m_FlatDamage = 75;
	public float m_DamageRatio = 6.25f;
	public float m_DetectZoneDiameter = 3f;
	public float m_AttackZoneDiameter = 1f;
	public float m_SpawningDistance = 4f;
	public float m_RaycastDistance = 2f;
	public float m_SpawnInDelay = 0.5f;
	public float m_SpawnOutDelay = 0.5f;
}
