/*
 * A knight whose charge attack strikes every enemy within ClayData's range around itself, as a
 * piercing hit. Its charging and charge-attack states switch sword and body effects on and off
 * before calling the KnightController handlers. The cached visual reference is cleared when the
 * instance enters the pool, so a reused instance casts it again.
 */
using UnityEngine;

using System.Collections.Generic;
using FrimaEngine;
using FrimaEngine.Helpers;


public class ClayController : KnightController
{

	protected override void OnEnterCharging()
	{
		ClayVisualRef.m_SwordCharge.SetActive (true);
		ClayVisualRef.m_KnightCharge.SetActive (true);
		
		base.OnEnterCharging ();
	}
	
	protected override void InitInstantCharging()
	{
		ClayVisualRef.m_SwordCharge.SetActive (true);
		ClayVisualRef.m_KnightCharge.SetActive (true);
		
		base.InitInstantCharging ();
	}
	
	public override void InstantChargingAttackFinished()
	{
		ClayVisualRef.m_SwordCharge.SetActive (false);
		ClayVisualRef.m_KnightCharge.SetActive (false);
		ClayVisualRef.m_SwordChargeReady.SetActive (false);
		ClayVisualRef.m_KnightChargeReady.SetActive (false);
		
		base.InstantChargingAttackFinished ();
	}

	protected override void ChargeReady()
	{
		ClayVisualRef.m_SwordChargeReady.SetActive (true);
		ClayVisualRef.m_KnightChargeReady.SetActive (true);
		
		base.ChargeReady ();
	}

	protected override void OnExitCharging()
	{	
		ClayVisualRef.m_SwordCharge.SetActive(false);
		ClayVisualRef.m_KnightCharge.SetActive(false);
		ClayVisualRef.m_SwordChargeReady.SetActive(false);
		ClayVisualRef.m_KnightChargeReady.SetActive(false);
		base.OnExitCharging();
	}
	/// <summary>
	/// The weapon trail and spin effects show only while the charge attack state lasts, because
	/// OnExitChargeAttack hides them.
	/// </summary>
	protected override void OnEnterChargeAttack()
	{
		KnightVisualRef.m_WeaponTrail.SetActive(true);
		
		ClayVisualRef.m_SwordReleaseSpin.SetActive(true);
		ClayVisualRef.m_KnightReleaseSpin.SetActive(true);

		base.OnEnterChargeAttack();
	}

	protected override void OnExitChargeAttack()
	{
		KnightVisualRef.m_WeaponTrail.SetActive(false);
		ClayVisualRef.m_SwordReleaseSpin.SetActive(false);
		ClayVisualRef.m_KnightReleaseSpin.SetActive(false);
		
		base.OnExitChargeAttack();
		
	}

	protected override void ChargeAttackHit()
	{
		// The radius comes from the Clay entry in EKnightMap, not from this instance. Every
		// enemy-layer collider's object is passed to HitEnemies with piercing on and final hit
		// off.
		Collider[] lColliders = Physics.OverlapSphere(transform.position, ((ClayData)EKnightMap.GetKnightData(EKnightType.Clay)).m_ChargeAttackRange, (int)LayerMaskConstants.ENEMY);

		HitData lHitData = new HitData(10, this, EPowerColor.NONE);
		lHitData.HitStrength = EHitStrength.MEDIUM;

		List<GameObject> lListEnemies = new List<GameObject>();
		foreach(Collider lCollider in lColliders)
		{
			lListEnemies.Add(lCollider.gameObject);
		}

		HitEnemies(lListEnemies, true, false);
	}

    public override EKnightType GetKnightType()
	{
		return EKnightType.Clay;
	}

	/// <summary>
	/// Clearing the cached cast before pooling makes the next use read KnightVisualRef again.
	/// </summary>
	public override void OnEnterPool()
	{
		m_ClayVisualRef = null;
		base.OnEnterPool ();
	}

	private ClayVisualReference ClayVisualRef
	{
		get {
			if(m_ClayVisualRef == null)
			{
				m_ClayVisualRef = KnightVisualRef as ClayVisualReference;
			}
			
			return m_ClayVisualRef;
		}
	}

	private ClayVisualReference m_ClayVisualRef;
}
