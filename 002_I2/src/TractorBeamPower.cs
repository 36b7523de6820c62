/*
 * Casts the tractor beam. On unleash it finds the enemies within the power range and puts each
 * under the TractorBeamBehavior crowd-control at MAX priority. Each one gets the computed damage
 * and the data object. The power itself holds no further state and only reports completion when it
 * is done.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TractorBeamPower : Power
{
	private TractorBeamData mTypedPowerData;

	private List<CharacterController> mEnemyList;

	public TractorBeamPower()
	{
	}

	public override void Cast()
	{
		this.mTypedPowerData = (PowerUtil.GetPowerData(EPower.TRACTOR_BEAM) as TractorBeamData);
		base.SetPowerData(this.mTypedPowerData);
		this.mCaster.CastPower(EPower.TRACTOR_BEAM, new Action(this.UnleashPower), null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// The enemy search is filtered with a fixed layer-mask value passed as a raw integer.
		this.mEnemyList = CombatEnemyUtil.GetEnemiesInRange(base.gameObject.transform.position, this.mTypedPowerData.m_PowerRange, null, 65536);
		for (int i = 0; i < this.mEnemyList.Count; i++)
		{
			// The damage is computed with base.GetDamage before being passed to each enemy's
			// behaviour.
			this.mEnemyList[i].GetCrowdControlled(new CrowdControlledInfo("TrappedInTractorBeam", typeof(TractorBeamBehavior), ECrowdControlPriority.MAX, new object[]
			{
				base.GetDamage(this.mTypedPowerData.m_FlatBaseDamage, this.mTypedPowerData.m_AttackPowerPercent),
				this.mTypedPowerData
			}));
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		base.OnPowerDone();
	}
}
