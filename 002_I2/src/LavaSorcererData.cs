/*
 * Asset handles and tuning for the sorcerer; defaults: 2.5–4 s attack cooldown, 10 s dome
 * cooldown, 60 s dome.
 */
using UnityEngine;
using FrimaEngine;

public class LavaSorcererData : EnemyData
{
	public RData mDarkEnergyBolt;
	public RData mProtectiveDomeCast;
	public RData mProtectiveDome;
	public RData mLifeLeechHeal;

	public float mMinAttackCooldown = 2.5f;
	public float mMaxAttackCooldown = 4f;
	public float mProtectivedomeCooldown = 10f;
	public float mDarkProjectileSpeed = 10f;
	public float mProtectiveDomeDamageReduction = -.25f;
	public float mProtectiveDomeDuration = 60f;
}
