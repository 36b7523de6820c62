/*
 * A ranged knight that fires pooled arrows instead of landing melee hits. IsTargetInRange both
 * tests the target and stores its position, and GetArrowDirection later aims the arrow fired by
 * OnShotMotionComplete or ChargeAttackFire at that stored point. Arrows report back through
 * OnArrowHit: normal arrows die on hit, and piercing arrows lower mChargeReductionPerHit. The
 * arrow effect and pool name can be swapped at runtime and restored to the data defaults.
 */
using UnityEngine;
using System.Collections.Generic;



public class AaronCharacterController :  KnightController, IArcher
{
	/// <summary>
	/// A charged shot resets the reduction to MIN (1), and each piercing hit lowers it toward MAX
	/// (0.5), which acts as the floor.
	/// </summary>
	protected const float CHARGE_ARROW_REDUCTION_MIN = 1f;
	protected const float CHARGE_ARROW_REDUCTION_MAX = 0.5f;


	Vector3 mShotTarget;

	string mPoolName;
	FrimaEngine.RData mArrowFX;

	protected override void Start ()
	{
		mArrowFX = GetAaronData().m_ArrowPrefabResourceData;
		mPoolName = "CombatSpecific";
		base.Start();
	}

    public override  EKnightType GetKnightType()
	{
		return EKnightType.Aaron;
	}

	/// <summary>
	/// Returns false when no fight is ongoing or the knight is paused. Otherwise the target is in
	/// range when it lies within m_MaxRange and, if 360-degree attack is off, in front (positive
	/// dot product with forward). mShotTarget is stored even when the result is false.
	/// </summary>
	protected override bool IsTargetInRange(Transform aTarget)
	{
		bool lInRange=false;

		if(FrimaEngine.MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing() && !IsPaused)
		{	
			// 360 degree target
			lInRange = GetAaronData().m_CanAttackFrom360Degree;

			// get direction to target
			Vector3 lVecToTarget = aTarget.position - transform.position;


			// if not 360 check if dot product is positive
			if(!GetAaronData().m_CanAttackFrom360Degree)
				lInRange &= Vector3.Dot ( transform.forward, lVecToTarget ) > 0;


			// check distance
			lInRange &= lVecToTarget.magnitude <= GetAaronData().m_MaxRange;

			// keep target for further reference
			mShotTarget = aTarget.position;
		}

		return lInRange;

	}

	protected override KNIGHT_ATTACK_TYPE DoNormalAttack(Transform aTarget)
	{
		KNIGHT_ATTACK_TYPE lAttackType = base.DoNormalAttack(aTarget);
				
		return lAttackType;
	}

	#region ShootEventHandling
	/// <summary>
	/// Does nothing while crowd controlled. Otherwise it reopens the combo chain and flags the
	/// arrow as a final hit when the current combo attack type is BIG.
	/// </summary>
	protected void OnShotMotionComplete()
	{

		if(!mStateMachine.CompareState(KNIGHT_STATE.CROWD_CONTROLLED))
		{
			// combo attack chain
			mCanChainNextCombo = true;

			KNIGHT_ATTACK_TYPE lAttackType = GetComboAttackType();

			bool lFinalHit = lAttackType == KNIGHT_ATTACK_TYPE.BIG;

			FireArrow(lFinalHit);
		}
	}

	#region IArcherImplementation

	public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
	{
		HitEnemies(aEnemyList, aArrow.IsPearcingArrow, aArrow.IsComboFinalHit);

		if(!aArrow.IsPearcingArrow)
		{
			aArrow.OnArrowDied();
		}
		else
		{
			// Each enemy pierced lowers the reduction by 0.1, clamped at 0.5; for example 1
			// reaches 0.5 after about five hits.
			mChargeReductionPerHit -= 0.1f;
			mChargeReductionPerHit = Mathf.Max(mChargeReductionPerHit, CHARGE_ARROW_REDUCTION_MAX);
		}
	}

	#endregion IArcherImplementation

	#endregion ShootEventHandling

	protected void ChargeAttackFire()
	{
		FireArrow(false, true);
	}

	private void FireArrow(bool a_IsFinalHit, bool a_IsCharged = false)
	{
		// The pooled arrow is deactivated before Fire sets it up from the spawn reference toward
		// the stored target.
		AaronArrow tComponent = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(mArrowFX, 0f, mPoolName, -1f, false).GetComponent<AaronArrow>();
		// fire arrow
		tComponent.gameObject.SetActive(false);
		tComponent.Fire(this, AaronVisualRef.m_ArrowSpawnReference.position, GetArrowDirection(), GetAaronData().m_ArrowSpeedInMeterPerSecond, a_IsCharged);

		//Cheap hack to make final combo hasFinalHit flag on arrows not spread to charged arrows
		if(a_IsCharged)
		{
			tComponent.SetCharged();
			mChargeReductionPerHit = CHARGE_ARROW_REDUCTION_MIN;
		}
		else
		{
			tComponent.SetFinalHit(a_IsFinalHit);
		}
	}

	/// <summary>
	/// Flattened onto the horizontal plane and not normalized, so it is zero when the target is
	/// directly above or below the spawn point.
	/// </summary>
	Vector3 GetArrowDirection()
	{
		Vector3 lDirection = mShotTarget - AaronVisualRef.m_ArrowSpawnReference.position;

		lDirection.y = 0f;

		return lDirection;
	}

	protected override void OnEnterCharging()
	{
		AaronVisualRef.m_SelfChargeFX.SetActive(true);
		AaronVisualRef.m_WeaponChargeFX.SetActive(true);

		base.OnEnterCharging();
	}

	protected override void ChargeReady()
	{
		AaronVisualRef.m_SelfChargeReadyFX.SetActive(true);
		AaronVisualRef.m_WeaponChargeReadyFX.SetActive(true);

		base.ChargeReady();
	}

	protected override void OnExitCharging()
	{
		AaronVisualRef.m_SelfChargeFX.SetActive(false);
		AaronVisualRef.m_WeaponChargeFX.SetActive(false);

		AaronVisualRef.m_SelfChargeReadyFX.SetActive(false);
		AaronVisualRef.m_WeaponChargeReadyFX.SetActive(false);

		base.OnExitCharging();
	}

	private AaronData GetAaronData()
	{
		return GetKnightData() as AaronData;
	}

	/// <summary>
	/// Cast once and cached; it stays null when the visual reference is not an
	/// AaronVisualReference.
	/// </summary>
	private AaronVisualReference AaronVisualRef
	{
		get
		{
			if(m_AaronVisualRef == null)
			{
				m_AaronVisualRef = KnightVisualRef as AaronVisualReference;
			}
			return m_AaronVisualRef;
		}
	}

	private AaronVisualReference m_AaronVisualRef;
    public void ChangeAaronProjectileFX(FrimaEngine.RData aFX, string aPoolName)
    {
        mArrowFX = aFX;
        mPoolName = aPoolName;
    }

    /// <summary>
    /// Restores the same defaults that Start sets.
    /// </summary>
    public void ResetAaronProjectileFX()
    {
        mPoolName = "CombatSpecific";
        mArrowFX = GetAaronData().m_ArrowPrefabResourceData;
    }
	
}
