/*
 * Sets up an acid-spitting spider from its own data: hit resistance, the random cooldown bounds,
 * the mouth used as the spit origin, and the pool damage for its level. In idle it switches to the
 * spit state once the attack countdown falls to CAN_ATTACK_MIN_COUNTDOWN, drawing a new random
 * countdown first.
 */
using UnityEngine;
using FrimaEngine;

/// <summary>
/// Lanza un veneno que hace daño y crea manchas en el suelo que dañan.
/// </summary>
public class SpiderGoblin : AcidSpiderGoblin 
{			
	private SpiderGoblinData mData;
	
	public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
	{
		base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
		
		mData = GetData() as SpiderGoblinData;
		mInitialHitResistance = mData.HitStrengthResistance;
		m_MinAttackCooldown = mData.MinAttackCooldown;
		m_MaxAttackCooldown = mData.MaxAttackCooldown;

		m_Mouth = (VisualReference as SpiderGoblinVisualReference).Mouth;

	}

	protected override void InitEnemyStats()
	{
		base.InitEnemyStats();
		
		EnemyProgressionTable table = GetEnemyData().ProgressionTable;
		EnemyLevelProgression progression = table[Level];
		mPoolDamage = progression["Damage_Pool"];
		
	}



	#region STATES
	protected override void OnUpdateIdle()
	{
		base.OnUpdateIdle();
		
		if(mAttackCountDown <= CAN_ATTACK_MIN_COUNTDOWN)
		{
			RandomizeAttackCountDown();
			ChangeState (ACID_SPIDER_GLOBLIN_STATE.SPIT_ACID);
		}
	}
	#endregion

	#region ATTACK FUNCTIONS

	public override void StartCombat()
	{
		// A fresh countdown is drawn before combat starts, so the first spit waits a random time.
		RandomizeAttackCountDown();

		base.StartCombat();
	}

	#endregion

}
