/*
 * A knight whose charge attack strikes every enemy in a sphere ahead of it, knocking each one back
 * and into the air. Its charging states switch weapon and body effects on and off before calling
 * the KnightController handlers.
 */
using UnityEngine;

public class AxlController : KnightController
{
    public override EKnightType GetKnightType()
	{
		return EKnightType.Axl;
	}

	protected override void ChargeAttackHit()
	{
		// The sphere has radius 4 and is centered 6 units ahead, so it reaches from 2 to 10 units
		// in front. The crit is rolled once and shared by every enemy hit.
		Collider[] lColliders = Physics.OverlapSphere(transform.position + transform.forward * 6.0f, 4.0f, (int)LayerMaskConstants.ENEMY);
		bool isCrit = Random.value < m_CritChance.GetCappedValue();

		HitData lHitData = CreateNewMeleeHitData(0, EHitStrength.MEDIUM, isCrit);
		
		foreach(Collider lItt in lColliders)	
		{
			EnemyController lController = lItt.GetComponent<EnemyController>();
			if(lController != null)
			{
				// The impact effect plays at the sphere center once per enemy found.
				FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(GetAxlData().m_ChargeAttackImpact, transform.position + transform.forward * 6.0f, Vector3.forward, 2f, "CombatSpecific", -1f, false);

				// The push is horizontal and away from Axl, with a fixed upward component of 2,
				// applied at force 21.
				Vector3 lKnockBack = (lController.transform.position - transform.position).normalized;
				lKnockBack.y = 2f;

				// recompute damage
				int lDefense = lController == null ? 0 : lController.Stats.Defense;
				// Damage is recomputed from each enemy's own defense while reusing the same
				// HitData.
				lHitData.Damage = ComputeMeleeHitDamage(false, true, false, lDefense);

				// knock back
				lController.KnockBack(lKnockBack, 21f);

				// damage
				lController.ReceiveHit(lHitData);

				// knocked in air
				if(!lController.IsDead())
				{
					// Only enemies that survive the hit are knocked into the air.
					lController.GetCrowdControlled( new CrowdControlledInfo( "AxlSpecialAttack", 
																				typeof(KnockedInAirBehavior), 
																				ECrowdControlPriority.MIN,
																				null )
					);
				}
			}
		}


	}

	protected override void ChargeReady()
	{
		AxlVisualRef.m_SelfChargeReadyFX.SetActive(true);
		AxlVisualRef.m_WeaponChargeReadyFX.SetActive(true);

		base.ChargeReady();
	}

	protected override void OnEnterCharging()
	{
		AxlVisualRef.m_SelfChargeFX.SetActive(true);
		AxlVisualRef.m_WeaponChargeFX.SetActive(true);

		base.OnEnterCharging();
	}

	protected override void OnExitCharging()
	{
		AxlVisualRef.m_SelfChargeFX.SetActive(false);
		AxlVisualRef.m_WeaponChargeFX.SetActive(false);

		AxlVisualRef.m_SelfChargeReadyFX.SetActive(false);
		AxlVisualRef.m_WeaponChargeReadyFX.SetActive(false);

		base.OnExitCharging();
	}

	/// <summary>
	/// Instant charging shows the same effects as normal charging, and
	/// InstantChargingAttackFinished hides them.
	/// </summary>
	protected override void InitInstantCharging()
	{
		AxlVisualRef.m_SelfChargeFX.SetActive(true);
		AxlVisualRef.m_WeaponChargeFX.SetActive(true);

		base.InitInstantCharging();
	}

	public override void InstantChargingAttackFinished()
	{
		AxlVisualRef.m_SelfChargeFX.SetActive(false);
		AxlVisualRef.m_WeaponChargeFX.SetActive(false);

		AxlVisualRef.m_SelfChargeReadyFX.SetActive(false);
		AxlVisualRef.m_WeaponChargeReadyFX.SetActive(false);

		base.InstantChargingAttackFinished();
	}

	private AxlData GetAxlData()
	{
		return GetKnightData() as AxlData;
	}

	private AxlVisualReference AxlVisualRef
	{
		get
		{
			if(m_AxlVisualRef == null)
			{
				m_AxlVisualRef = KnightVisualRef as AxlVisualReference;
			}
			return m_AxlVisualRef;
		}
	}

	private AxlVisualReference m_AxlVisualRef;
}
