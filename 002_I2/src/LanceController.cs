/*
 * Lance variant of KnightController that switches the lance's sword and knight effect objects on
 * and off at each charge and charge-attack callback, then runs the base behavior. The
 * charge-attack hit takes enemies from the hit collision sampler, dashes the knight forward and
 * passes the enemies to HitEnemies. All effect references go through LanceVisualRef, a lazily
 * cached cast of KnightVisualRef.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaTools;

public class LanceController : KnightController 
{
	private LanceVisualReference m_LanceVisualRef;

	#region CallBack State Charging

	protected override void OnEnterCharging()
	{
		// Clears the release spin that ChargeAttackHit turns on, before the charge effects start.
		LanceVisualRef.m_KnightReleaseSpin.SetActive(false);

		LanceVisualRef.m_SwordCharge.SetActive(true);
		LanceVisualRef.m_KnightCharge.SetActive(true);

		base.OnEnterCharging();
	}
	protected override void ChargeReady()
	{	

		LanceVisualRef.m_SwordChargeReady.SetActive(true);
		LanceVisualRef.m_KnightChargeReady.SetActive(true);
		base.ChargeReady();
	}
	/// <summary>
	/// Turns off both the charge and charge-ready effects, because charging may end before or after
	/// ChargeReady has run.
	/// </summary>
	protected override void OnExitCharging()
	{

		LanceVisualRef.m_SwordCharge.SetActive(false);
		LanceVisualRef.m_KnightCharge.SetActive(false);

		LanceVisualRef.m_SwordChargeReady.SetActive(false);
		LanceVisualRef.m_KnightChargeReady.SetActive(false);

		base.OnExitCharging();
	}
	/// <summary>
	/// Instant charging shows the same effects as OnEnterCharging, and
	/// InstantChargingAttackFinished clears them.
	/// </summary>
	protected override void InitInstantCharging()
	{
		LanceVisualRef.m_KnightReleaseSpin.SetActive(false);
		
		LanceVisualRef.m_SwordCharge.SetActive(true);
		LanceVisualRef.m_KnightCharge.SetActive(true);
		
		base.InitInstantCharging();
	}
	public override void InstantChargingAttackFinished()
	{	
		LanceVisualRef.m_SwordCharge.SetActive(false);
		LanceVisualRef.m_KnightCharge.SetActive(false);
		
		LanceVisualRef.m_SwordChargeReady.SetActive(false);
		LanceVisualRef.m_KnightChargeReady.SetActive(false);
		
		base.InstantChargingAttackFinished();
	}

	#endregion

	#region CallBack State Charge Attack

	protected override void OnEnterChargeAttack()
	{
		KnightVisualRef.m_WeaponTrail.SetActive(true);
		LanceVisualRef.m_SwordReleaseSpin.SetActive(true);
		base.OnEnterChargeAttack();
	}
	protected override void OnExitChargeAttack()
	{
		KnightVisualRef.m_WeaponTrail.SetActive(false);
		LanceVisualRef.m_SwordReleaseSpin.SetActive(false);
		base.OnExitChargeAttack();
	}
	protected override void ChargeAttackHit()
	{
		List<GameObject> enemyList = KnightVisualRef.m_HitEnemiesCollision.GetCollisions(LayerMaskConstants.ENEMY);
		LanceVisualRef.m_KnightReleaseSpin.SetActive(true);
		// VelocityChange ignores mass: with the default m_ChargeAttackDash of 10, the knight gains
		// 10 units per second along its facing in one step.
		GetComponent<Rigidbody>().AddForce(gameObject.transform.forward * (EKnightMap.GetKnightData(EKnightType.Lance) as LanceData).m_ChargeAttackDash, ForceMode.VelocityChange);
		HitEnemies(enemyList, true, false);

	}

	#endregion

	/// <summary>
	/// Cached cast of KnightVisualRef. If the reference is not a LanceVisualReference, the cast
	/// yields null and is tried again on every access.
	/// </summary>
	private LanceVisualReference LanceVisualRef
	{
		get 
		{ 
			if(null == m_LanceVisualRef)
			{
				m_LanceVisualRef = KnightVisualRef as LanceVisualReference;
			}
			return m_LanceVisualRef;
		}
	}

	public override EKnightType  GetKnightType()
	{
		return EKnightType.Lance ;
	}
}
