/*
 * Goblin that runs at its target and blows up. In MOVING it faces and approaches the target until
 * the target is within ExplosionTriggerDist, then switches to IDLE. In IDLE it calls GoKO when the
 * target is in range, or goes back to MOVING otherwise. SetupEnemy configures the base explosion
 * from its data and visual reference. The explosion damage is read from the level progression
 * table in InitEnemyStats.
 */
using UnityEngine;

using FrimaEngine;


public class KamikazeGoblin : ExplodingGloblin
{
	private KamikazeGoblinData mData;

	private int mExplosionDamage;

	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		if (this.mTarget != null)
		{
			float num = Vector3.Distance(base.transform.position, this.mTarget.transform.position);
			// This reads the data through GetData instead of the cached mData, which is only set
			// in SetupEnemy.
			if (num < (this.GetData() as KamikazeGoblinData).ExplosionTriggerDist)
			{
				this.GoKO();
			}
			else
			{
				this.ChangeState(ENEMY_STATE.MOVING);
			}
		}
	}

	protected override void OnUpdateMoving()
	{
		base.OnUpdateMoving();
		this.LookAtTarget();
		if (this.mTarget != null)
		{
			float num = Vector3.Distance(base.transform.position, this.mTarget.transform.position);
			if (num < this.mData.ExplosionTriggerDist)
			{
				// In range, the goblin stops and goes to IDLE; the next idle update then calls
				// GoKO.
				this.ChangeState(ENEMY_STATE.IDLE);
			}
			else
			{
				this.MoveTowards(this.mTarget.transform.position, false, true);
			}
		}
	}

	public void SpawnDust()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(EFX.GOBLIN_DUST, base.transform.position, Vector3.forward, 1f, "CombatSpecific", -1f, false);
	}

	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		this.mData = (this.GetData() as KamikazeGoblinData);
		KamikazeGoblinVisualReference kamikazeGoblinVisualReference = base.VisualReference as KamikazeGoblinVisualReference;
		// mExplosionDamage comes from InitEnemyStats; it stays 0 if that has not run before this
		// line.
		base.SetupExplosion(this.mData.ExplosionDelay, this.mData.ExplosionRadius, this.mExplosionDamage, kamikazeGoblinVisualReference.MainRenderer, kamikazeGoblinVisualReference.m_SelfDestructMaterial);
	}

	public override void ReceiveHit(HitData aHitData)
	{
		base.ReceiveHit(aHitData);
		if (aHitData.Hitter != null)
		{
			// The goblin turns to face whoever landed the hit, when the hitter is known.
			this.transform.LookAt(aHitData.Hitter.transform.position, Vector3.up);
		}
	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		EnemyProgressionTable progressionTable = GetEnemyData().ProgressionTable;
		EnemyLevelProgression enemyLevelProgression = progressionTable[this.Level];
		// Explosion damage is the "Explosion" entry for the goblin's current level.
		this.mExplosionDamage = enemyLevelProgression["Explosion"];
	}
}
