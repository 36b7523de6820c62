/*
 * Macy variant of KnightController that switches Macy's sword and knight effect objects on and off
 * at each charge and charge-attack callback before running the base behavior. Its charge-attack
 * hit gathers every enemy collider within 5 units of the knight. It then sends their GameObjects
 * to HitEnemies and stuns them for the duration set in MacyData. Effect references go through
 * MacyVisualRef, a lazily cached cast of KnightVisualRef.
 */
using UnityEngine;
using System.Collections.Generic;
using FrimaTools;

public class MacyController : KnightController 
{
	private MacyVisualReference m_MacyVisualRef;

	#region CallBack State Charging

	protected override void OnEnterCharging()
	{		
		MacyVisualRef.m_SwordCharge.SetActive(true);
		MacyVisualRef.m_KnightCharge.SetActive(true);
		
		base.OnEnterCharging();
	}
	protected override void ChargeReady()
	{	

		MacyVisualRef.m_SwordChargeReady.SetActive(true);
		MacyVisualRef.m_KnightChargeReady.SetActive(true);
		base.ChargeReady();
	}
	/// <summary>
	/// Turns off both the charge and charge-ready effects, because charging can end before or after
	/// ChargeReady.
	/// </summary>
	protected override void OnExitCharging()
	{
		MacyVisualRef.m_SwordCharge.SetActive(false);
		MacyVisualRef.m_KnightCharge.SetActive(false);
		
		MacyVisualRef.m_SwordChargeReady.SetActive(false);
		MacyVisualRef.m_KnightChargeReady.SetActive(false);
		
		base.OnExitCharging();
	}
	/// <summary>
	/// Instant charging shows the same effects as OnEnterCharging, and
	/// InstantChargingAttackFinished clears them.
	/// </summary>
	protected override void InitInstantCharging()
	{
		
		MacyVisualRef.m_SwordCharge.SetActive(true);
		MacyVisualRef.m_KnightCharge.SetActive(true);
		
		base.InitInstantCharging();
	}
	public override void InstantChargingAttackFinished()
	{
		MacyVisualRef.m_SwordCharge.SetActive(false);
		MacyVisualRef.m_KnightCharge.SetActive(false);
		
		MacyVisualRef.m_SwordChargeReady.SetActive(false);
		MacyVisualRef.m_KnightChargeReady.SetActive(false);
		
		base.InstantChargingAttackFinished();
	}

	#endregion

	#region CallBack State Charge Attack

	/// <summary>
	/// The knight release spin starts with the attack state, while the sword spin starts only at
	/// the hit in ChargeAttackHit. OnExitChargeAttack clears both.
	/// </summary>
	protected override void OnEnterChargeAttack()
	{
		KnightVisualRef.m_WeaponTrail.SetActive(true);
		MacyVisualRef.m_KnightReleaseSpin.SetActive(true);
		base.OnEnterChargeAttack();
	}
	protected override void OnExitChargeAttack()
	{
		KnightVisualRef.m_WeaponTrail.SetActive(false);
		MacyVisualRef.m_SwordReleaseSpin.SetActive(false);
		MacyVisualRef.m_KnightReleaseSpin.SetActive(false);
		base.OnExitChargeAttack();
	}
	protected override void ChargeAttackHit()
	{
		// Sphere of radius 5 around the knight on the enemy layer. A GameObject with several
		// colliders is added once for each collider, so it is hit and stunned that many times.
		Collider[] results = Physics.OverlapSphere(transform.position, 5, (int)LayerMaskConstants.ENEMY);
		List<GameObject> enemyList = new List<GameObject>();
		foreach(Collider collider in results)
		{
			enemyList.Add(collider.gameObject);
		}
		MacyVisualRef.m_SwordReleaseSpin.SetActive(true);
		HitEnemies(enemyList, true, false);
		StunEnemies(enemyList);

	}
	#endregion
	/// <summary>
	/// Stuns only objects that carry both a HitableObject and an EnemyController, each for
	/// MacyData.m_ChargeAttackStun (1.0 by default).
	/// </summary>
	private void StunEnemies(List<GameObject> aEnemyList)
	{
		foreach(GameObject item in aEnemyList)
		{
			HitableObject LHitableObject = item.GetComponent<HitableObject>();
			if(null != LHitableObject)
			{
				if(item.GetComponent<EnemyController>() != null)
				{
					item.GetComponent<EnemyController>().GoStun((EKnightMap.GetKnightData(EKnightType.Macy) as MacyData).m_ChargeAttackStun);
				}
			}
		}
	}

	/// <summary>
	/// Cached cast of KnightVisualRef. If the reference is not a MacyVisualReference, the cast
	/// yields null and is tried again on every access.
	/// </summary>
	private MacyVisualReference MacyVisualRef
	{
		get 
		{ 
			if(null == m_MacyVisualRef)
			{
				m_MacyVisualRef = KnightVisualRef as MacyVisualReference;
			}
			return m_MacyVisualRef;
		}
	}

	public override EKnightType  GetKnightType()
	{
		return EKnightType.Macy ;
	}
}
