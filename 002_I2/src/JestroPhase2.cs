/*
 * Second phase of Jestro. It registers life-leech, slow-zone and clone-summon actions using
 * cooldowns from Phase2Data. The clone action gets a cooldown condition on Jestro's
 * IsEnemyCountLow. It keeps the base SummonEnemies, which is empty, and unhooks the idle event
 * when destroyed.
 */
using System;


public class JestroPhase2 : JestroPhase
{
	public override void Init(Jestro aRef)
	{
		JestroPhase2Data jestroPhase2Data = (aRef.GetData() as JestroData).Phase2Data;
		this.mJestro = aRef;
		this.mActions.Add(new JestroActionData(JESTRO_STATE.THROW_LIFE_LEECH, jestroPhase2Data.LifeLeechCooldown));
		this.mActions.Add(new JestroActionData(JESTRO_STATE.CAST_SLOW_ZONE, jestroPhase2Data.VortexCooldown));
		this.mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_CLONES, jestroPhase2Data.CloneCooldown));
		this.mActions[this.mActions.Count - 1].ConditionsAreOR = false;
		this.mActions[this.mActions.Count - 1].AddCooldownCondition(new ActionCondition(this.mJestro, "IsEnemyCountLow", new object[] { true }));
		base.Init(aRef);
	}

	private void OnDestroy()
	{
		mJestro.EnterIdle -= new Action(OnEnterIdle);
		this.mJestro = null;
	}
}
