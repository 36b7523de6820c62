/*
 * Tuning values for the lava soldier; the normal-attack bounds set each random countdown.
 */
using UnityEngine;
using FrimaEngine;

public class LavaSoldierData : EnemyData
{
	public float MinNormalAttackCooldown;
	public float MaxNormalAttackCooldown;
	
	public float ChargeTime;
	
	public float MinChargedAttackCooldown;
	public float MaxChargedAttackCooldown;
}
