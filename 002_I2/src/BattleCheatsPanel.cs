/*
 * Debug cheat section for combat: one-call actions on the running fight through CombatManager and
 * other singletons, plus launching a random battle built on the spot. The launch methods turn a
 * RandomBattleData into a MissionData whose zone list comes from GenerateCombatZoneConfig. Each
 * zone gets initial spawns and waves, and each wave picks enemies by weighted draw from candidates
 * filtered by where they may spawn. The final zone's last wave can hold a miniboss, which
 * GetMiniBossEnemy later reads back from that zone. Zone counts, wave counts, spawn counts, delays
 * and radii all come from UnityEngine.Random, so launches vary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;
using System.Linq;

public class BattleCheatsPanel : CheatSectionPanel
{
	public RData AvaloniaNight;
	public RData ForestFight;

	/// <summary>
	/// Unity runs Update only while the panel's GameObject is active, so the Q shortcut works only
	/// while this section is shown.
	/// </summary>
	private void Update()
	{
		if ( Input.GetKeyDown( KeyCode.Q ) )
		{
			KillAllEnemies();
		}
	}

	public void KillAllEnemies()
	{
		if ( CombatManager.Instance != null )
		{
			List<CharacterController> enemyList = CombatManager.Instance.GetEnemyList();
			// One hit with int.MaxValue as its first argument is built once and applied to every
			// enemy in the list CombatManager returns.
			HitData hitData = new HitData( int.MaxValue, null, EPowerColor.NONE );
			foreach ( CharacterController character in enemyList )
			{
				character.ReceiveHit( hitData );
			}
		}
	}

	public void HealKnights()
	{
		if ( CombatManager.Instance != null )
		{
			List<KnightController> knightList = CombatManager.Instance.GetKnightList();
			foreach ( KnightController character in knightList )
			{
				character.Heal( 214748364 );
			}
		}
	}

	public void ChargePowers()
	{
		MonoSingleton<PowerActivationManager>.Instance.ChargePower( int.MaxValue );
	}

	/// <summary>
	/// Requires a running combat with a controlled knight, because CombatManager.Instance is used
	/// here without the null check the methods above make.
	/// </summary>
	public void BoostKnightHP()
	{
		CombatManager.Instance.GetControlledKnight().HP = int.MaxValue;
	}

	public void BoostKnightAttack()
	{
		CombatManager.Instance.GetControlledKnight().HackMinDamage();
	}

	/// <summary>
	/// Copies scene, battle type and recommended level from the RandomBattleData, sets
	/// EndBattleLoot to 0 and builds fresh zones. The zones must be generated before
	/// MinibossEnemyType is set, since GetMiniBossEnemy reads the last generated zone.
	/// LaunchAvaloniaNight does the same from its own asset.
	/// </summary>
	public void LaunchForest()
	{
		RandomBattleData data = ForestFight.target as RandomBattleData;
		MissionData mission = ScriptableObject.CreateInstance<MissionData>();
		mission.m_Scene = data.m_Scene;
		mission.EndBattleLoot = 0;
		mission.BattleType = data.BattleType;
		mission.BattleLevelRequirement = data.RecommendedLevel;
		mission.m_CombatZoneConfigList = GenerateCombatZoneConfig( data );
		mission.MinibossEnemyType = GetMiniBossEnemy( mission.m_CombatZoneConfigList );
		CombatTransitionManager.Instance.BeginCombat( mission );
	}

	public void LaunchAvaloniaNight()
	{
		RandomBattleData data = AvaloniaNight.target as RandomBattleData;
		MissionData mission = ScriptableObject.CreateInstance<MissionData>();
		mission.m_Scene = data.m_Scene;
		mission.EndBattleLoot = 0;
		mission.BattleType = data.BattleType;
		mission.BattleLevelRequirement = data.RecommendedLevel;
		mission.m_CombatZoneConfigList = GenerateCombatZoneConfig( data );
		mission.MinibossEnemyType = GetMiniBossEnemy( mission.m_CombatZoneConfigList );
		CombatTransitionManager.Instance.BeginCombat( mission );
	}

	/// <summary>
	/// Produces one opening zone, a random number of middle zones, then one end zone whose last
	/// wave may be the miniboss wave. The int overload of Random.Range excludes Max: with
	/// CombatZonesCount 2 to 4 the middle count is 2 or 3, giving 4 or 5 zones in all. The list
	/// never has fewer than two entries, so the last entry read by GetMiniBossEnemy always exists.
	/// </summary>
	private List<CombatZoneConfig> GenerateCombatZoneConfig( RandomBattleData aRandomBattle )
	{
		List<CombatZoneConfig> combatZoneList = new List<CombatZoneConfig>();
		combatZoneList.Add( GenerateCombatTileConfig( aRandomBattle ) );
		int combatZoneCount = UnityEngine.Random.Range( (int)aRandomBattle.CombatZonesCount.Min, (int)aRandomBattle.CombatZonesCount.Max );
		for ( int i = 0; i < combatZoneCount; i++ )
		{
			combatZoneList.Add( GenerateCombatTileConfig( aRandomBattle ) );
		}
		combatZoneList.Add( GenerateCombatTileConfig( aRandomBattle, true ) ); //Add a miniboss zone
		return combatZoneList;
	}

	/// <summary>
	/// Reads back the miniboss chosen for the end zone: the first EnemyInfo entry of its last wave,
	/// which GenerateEliteEnemyWave fills with the miniboss. When that wave spawns around the
	/// player its EnemyInfo is empty and the first around-player enemy is used; with no waves at
	/// all, the zone's first initial spawn is used, which may be EEnemy.NONE.
	/// </summary>
	private EEnemy GetMiniBossEnemy( List<CombatZoneConfig> aCombatZoneConfig )
	{
		CombatZoneConfig lastZone = aCombatZoneConfig[aCombatZoneConfig.Count - 1];

		if ( lastZone.m_EnemyWaveList.Count > 0 )
		{
			EnemyWave lastEnemyWave = lastZone.m_EnemyWaveList[lastZone.m_EnemyWaveList.Count - 1];
			if ( lastEnemyWave.EnemyInfo.Count > 0 )
			{
				return lastEnemyWave.EnemyInfo[0].Enemy;
			}
			else
			{
				return lastEnemyWave.EnemyToSpawnAroundPlayer[0];
			}
		}
		else
		{
			return lastZone.m_InitialEnemyList[0];
		}
	}


	/// <summary>
	/// The wave count is drawn with Max excluded. Only in the end zone (aEnd), and only when
	/// MiniBossEnemy has entries, is the last wave built as an elite wave instead of a regular one.
	/// </summary>
	private CombatZoneConfig GenerateCombatTileConfig( RandomBattleData aRandomBattle, bool aEnd = false )
	{
		CombatZoneConfig combatTile = new CombatZoneConfig();
		GenerateInitialEnemySpawn( aRandomBattle, combatTile );
		int waveCount = UnityEngine.Random.Range( (int)aRandomBattle.EnemyWaveSpawn.Min, (int)aRandomBattle.EnemyWaveSpawn.Max );
		for ( int i = 0; i < waveCount; i++ )
		{
			if ( i == waveCount - 1 && aRandomBattle.MiniBossEnemy.Count > 0 & aEnd )
			{
				combatTile.m_EnemyWaveList.Add( GenerateEliteEnemyWave( aRandomBattle, combatTile ) );
			}
			else
			{
				combatTile.m_EnemyWaveList.Add( GenerateEnemyWave( aRandomBattle, combatTile ) );
			}
		}
		//La derniere vague tue tout le monde
		combatTile.m_EnemyWaveList[combatTile.m_EnemyWaveList.Count - 1].NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		return combatTile;
	}

	/// <summary>
	/// Fills m_InitialEnemyList with one entry per drawn slot; a slot whose roll misses keeps
	/// EEnemy.NONE rather than being dropped, so the list length always equals the drawn count.
	/// </summary>
	private void GenerateInitialEnemySpawn( RandomBattleData aRandomBattle, CombatZoneConfig aCombatTile )
	{
		int spawnPointMax = UnityEngine.Random.Range( (int)aRandomBattle.InitialEnemySpawn.Min, (int)aRandomBattle.InitialEnemySpawn.Max );
		aCombatTile.m_InitialEnemyList = new List<EEnemy>( spawnPointMax );
		for ( int i = 0; i < spawnPointMax; i++ )
		{
			//C'est OK que ca spawn rien
			bool spawnEnemy = false;
			// Only EnemyChanceToSpawn.Min is used here, as a threshold: with Min 0.3, a roll
			// between 0 and 1 passes about 70% of the time.
			if ( UnityEngine.Random.Range( 0f, 1f ) >= aRandomBattle.EnemyChanceToSpawn.Min )
			{
				spawnEnemy = true;
			}
			EEnemy randomEnemyToSpawn = EEnemy.NONE;
			if ( spawnEnemy )
			{
				randomEnemyToSpawn = GetRandomEnemyToSpawn( aRandomBattle.EnemyAvailableForFight );
			}
			aCombatTile.m_InitialEnemyList.Add( randomEnemyToSpawn );
		}
	}

	/// <summary>
	/// Picks the wave type uniformly from EWaveType and its next-wave condition by weight, then
	/// fills the wave from the matching candidates: entries flagged CanSpawnArroundPlayer for
	/// around-player waves, otherwise those flagged CanSpawnInSpawnPoint.
	/// </summary>
	private EnemyWave GenerateEnemyWave( RandomBattleData aRandomBattle, CombatZoneConfig aCombatTile )
	{
		List<EnemySpawn> spawnArroundPlayerList = GetEnemyAvailableSpawnArroundPlayer( aRandomBattle.EnemyAvailableForFight );
		List<EnemySpawn> spawnInSpawnPointList = GetEnemyAvailableSpawnInSpawnPoint( aRandomBattle.EnemyAvailableForFight );

		EnemyWave wave = new EnemyWave();
		wave.WaveType = GetRandomWaveType();
		wave.DelayBetweenSpawn = UnityEngine.Random.Range( aRandomBattle.EnemyDelayBetweenSpawn.Min, aRandomBattle.EnemyDelayBetweenSpawn.Max );
		wave.NextWaveDelay = UnityEngine.Random.Range( aRandomBattle.EnemyNextWaveDelay.Min, aRandomBattle.EnemyNextWaveDelay.Max );
		wave.NextWaveCondition = GetRandomWaveCondition( aRandomBattle.WaveTypeProbabilityList );
		wave.EnemyInfo = new List<EnemySpawnData>();
		if ( wave.WaveType == EWaveType.SPAWN_AROUND_PLAYER )
		{
			GenerateSpawnArroundPlayerWave( aRandomBattle, wave, spawnArroundPlayerList );
		}
		else
		{
			GenerateSpawnInSpawnPointWave( aRandomBattle, wave, aCombatTile, spawnInSpawnPointList );
		}
		return wave;
	}

	/// <summary>
	/// Builds a normal spawn-point wave, then overwrites its first entry with a miniboss drawn
	/// uniformly from MiniBossEnemy that always spawns and is marked elite. This needs the
	/// EnemyQuantityToSpawn draw to give at least one entry. Bonuses come from the MiniBossElite
	/// ranges when the miniboss type is itself elite, else from the MiniBoss ranges.
	/// </summary>
	private EnemyWave GenerateEliteEnemyWave( RandomBattleData aRandomBattle, CombatZoneConfig aCombatTile )
	{
		List<EnemySpawn> spawnInSpawnPointList = GetEnemyAvailableSpawnInSpawnPoint( aRandomBattle.EnemyAvailableForFight );

		EnemyWave wave = new EnemyWave();
		wave.WaveType = EWaveType.USE_SPAWN_POINTS;
		wave.DelayBetweenSpawn = UnityEngine.Random.Range( aRandomBattle.EnemyDelayBetweenSpawn.Min, aRandomBattle.EnemyDelayBetweenSpawn.Max );
		wave.NextWaveDelay = UnityEngine.Random.Range( aRandomBattle.EnemyNextWaveDelay.Min, aRandomBattle.EnemyNextWaveDelay.Max );
		wave.NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		wave.EnemyInfo = new List<EnemySpawnData>();

		GenerateSpawnInSpawnPointWave( aRandomBattle, wave, aCombatTile, spawnInSpawnPointList );
		wave.EnemyInfo[0].ChanceToSpawn = 1;
		wave.EnemyInfo[0].IsElite = true;
		wave.EnemyInfo[0].Enemy = GetRandomMinibossEnemy( aRandomBattle.MiniBossEnemy );

		if ( MonoSingleton<EnemyConfigManager>.Instance.IsElite( wave.EnemyInfo[0].Enemy ) )
		{
			wave.EnemyInfo[0].EliteHealthBonusPercent = UnityEngine.Random.Range( MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteHealthBonusPercent.Min, MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteHealthBonusPercent.Max );
			wave.EnemyInfo[0].EliteAttackBonusPercent = UnityEngine.Random.Range( MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteAttackBonusPercent.Min, MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteAttackBonusPercent.Max );
			wave.EnemyInfo[0].EliteSizeBonusPercent = UnityEngine.Random.Range( MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteSizeBonusPercent.Min, MonoSingleton<EnemyConfigManager>.Instance.MiniBossEliteSizeBonusPercent.Max );
		}
		else
		{
			wave.EnemyInfo[0].EliteHealthBonusPercent = UnityEngine.Random.Range( MonoSingleton<EnemyConfigManager>.Instance.MiniBossHealthBonusPercent.Min, MonoSingleton<EnemyConfigManager>.Instance.MiniBossHealthBonusPercent.Max );
			wave.EnemyInfo[0].EliteAttackBonusPercent = UnityEngine.Random.Range( MonoSingleton<EnemyConfigManager>.Instance.MiniBossAttackBonusPercent.Min, MonoSingleton<EnemyConfigManager>.Instance.MiniBossAttackBonusPercent.Max );
			wave.EnemyInfo[0].EliteSizeBonusPercent = UnityEngine.Random.Range( MonoSingleton<EnemyConfigManager>.Instance.MiniBossSizeBonusPercent.Min, MonoSingleton<EnemyConfigManager>.Instance.MiniBossSizeBonusPercent.Max );
		}
		return wave;
	}

	/// <summary>
	/// Uniform pick; the int Range excludes Count, so the index stays within the list.
	/// </summary>
	private EEnemy GetRandomMinibossEnemy( List<EEnemy> aMinibossList )
	{
		return aMinibossList[UnityEngine.Random.Range( 0, aMinibossList.Count )];
	}

	/// <summary>
	/// Works on a copy of the candidates so that dropping elites for this wave leaves the caller's
	/// list intact. Once the number of elite picks reaches MaxEliteMinionInAWave, every elite is
	/// removed from the copy and later picks are non-elite: with a cap of 2, the second elite pick
	/// triggers the removal.
	/// </summary>
	private void GenerateSpawnInSpawnPointWave( RandomBattleData aRandomBattle, EnemyWave aWave, CombatZoneConfig aCombatTile, List<EnemySpawn> aEnemyAvailable )
	{
		List<EnemySpawn> enemyList = new List<EnemySpawn>( aEnemyAvailable );
		int eliteCount = 0;
		// Spawn points 0 to enemy-1 are each drawn once without replacement, so every entry gets a
		// distinct point. ChanceToSpawn is a float draw between the EnemyChanceToSpawn
		// bounds.
		int enemy = UnityEngine.Random.Range( (int)aRandomBattle.EnemyQuantityToSpawn.Min, (int)aRandomBattle.EnemyQuantityToSpawn.Max );
		aWave.QuantityToSpawn = enemy;
		List<int> spawnPointList = Enumerable.Range( 0, enemy ).ToList();
		for ( int i = 0; i < enemy; i++ )
		{
			EEnemy randomEnemyToSpawn = GetRandomEnemyToSpawn( enemyList );
			EnemySpawnData data = new EnemySpawnData();
			data.ChanceToSpawn = UnityEngine.Random.Range( aRandomBattle.EnemyChanceToSpawn.Min, aRandomBattle.EnemyChanceToSpawn.Max );
			data.Enemy = randomEnemyToSpawn;
			data.SpawnPointToUse = spawnPointList[UnityEngine.Random.Range( 0, spawnPointList.Count )];
			aWave.EnemyInfo.Add( data );
			spawnPointList.Remove( data.SpawnPointToUse );
            if ( MonoSingleton<EnemyConfigManager>.Instance.IsElite( randomEnemyToSpawn ) )
			{
				eliteCount++;
				if ( eliteCount >= aRandomBattle.MaxEliteMinionInAWave )
				{
					RemoveEliteEnemyFromAvailableEnemy( enemyList );
				}
			}
		}
	}

	/// <summary>
	/// Walks backwards so that removing an entry only shifts entries that were already checked.
	/// </summary>
	private void RemoveEliteEnemyFromAvailableEnemy( List<EnemySpawn> aEnemyAvailable )
	{
		for ( int i = aEnemyAvailable.Count - 1; i >= 0; i-- )
		{
            if ( MonoSingleton<EnemyConfigManager>.Instance.IsElite( aEnemyAvailable[i].Enemy ) )
			{
				aEnemyAvailable.Remove( aEnemyAvailable[i] );
			}
		}
	}

	/// <summary>
	/// Same elite cap as the spawn-point variant, but enemies go into EnemyToSpawnAroundPlayer and
	/// the wave gets a spawn radius drawn with the int Range, Max excluded.
	/// </summary>
	private void GenerateSpawnArroundPlayerWave( RandomBattleData aRandomBattle, EnemyWave aWave, List<EnemySpawn> aEnemyAvailable )
	{
		List<EnemySpawn> enemyList = new List<EnemySpawn>( aEnemyAvailable );
		int eliteCount = 0;
		int enemy = UnityEngine.Random.Range( (int)aRandomBattle.EnemyQuantityToSpawn.Min, (int)aRandomBattle.EnemyQuantityToSpawn.Max );
		aWave.SpawnRadius = UnityEngine.Random.Range( (int)aRandomBattle.EnemySpawnRadius.Min, (int)aRandomBattle.EnemySpawnRadius.Max );
		aWave.EnemyToSpawnAroundPlayer = new List<EEnemy>();
		for ( int i = 0; i < enemy; i++ )
		{
			EEnemy randomEnemyToSpawn = GetRandomEnemyToSpawn( enemyList );
			aWave.EnemyToSpawnAroundPlayer.Add( randomEnemyToSpawn );
            if ( MonoSingleton<EnemyConfigManager>.Instance.IsElite( randomEnemyToSpawn ) )
			{
				eliteCount++;
				if ( eliteCount >= aRandomBattle.MaxEliteMinionInAWave )
				{
					RemoveEliteEnemyFromAvailableEnemy( enemyList );
				}
			}
		}
	}

	/// <summary>
	/// Weighted draw: a value between 0 and the summed Probability is picked (float Range, both
	/// ends included) and the first entry whose running sum reaches it wins. With weights 1 and 3
	/// the total is 4; a pick of 2.5 passes the first entry (sum 1) and stops at the second (sum
	/// 4), so the second is chosen about three times in four.
	/// </summary>
	private EEnemy GetRandomEnemyToSpawn( List<EnemySpawn> aEnemyList )
	{
		float totalProbability = 0;
		float sumProbability = 0;
		foreach ( var item in aEnemyList )
		{
			totalProbability += item.Probability;
		}

		float randomPick = UnityEngine.Random.Range( 0, totalProbability );
		int index = 0;
		for ( index = 0; index < aEnemyList.Count; index++ )
		{
			sumProbability += aEnemyList[index].Probability;
			if ( sumProbability >= randomPick )
			{
				break;
			}
		}
		return aEnemyList[index].Enemy;
	}
	
	/// <summary>
	/// Every EWaveType value is equally likely, whatever the battle data holds.
	/// </summary>
	private EWaveType GetRandomWaveType()
	{
		var values = Enum.GetValues( typeof( EWaveType ) );
		return (EWaveType)values.GetValue( UnityEngine.Random.Range( 0, values.Length ) );
	}

	/// <summary>
	/// Same weighted draw as GetRandomEnemyToSpawn, over the condition weights; the WaveType field
	/// of the chosen entry is the condition returned.
	/// </summary>
	private ENextWaveCondition GetRandomWaveCondition( List<NextWaveConditionProbability> aNextWaveConditionProbability )
	{
		float totalProbability = 0;
		float sumProbability = 0;
		foreach ( var item in aNextWaveConditionProbability )
		{
			totalProbability += item.Probability;
		}

		float randomPick = UnityEngine.Random.Range( 0, totalProbability );
		int index = 0;
		for ( index = 0; index < aNextWaveConditionProbability.Count; index++ )
		{
			sumProbability += aNextWaveConditionProbability[index].Probability;
			if ( sumProbability >= randomPick )
			{
				break;
			}
		}
		return aNextWaveConditionProbability[index].WaveType;
	}

	/// <summary>
	/// Returns a new list of the entries whose CanSpawnArroundPlayer flag is set and leaves the
	/// input unchanged; the spawn-point filter below works the same way.
	/// </summary>
	private List<EnemySpawn> GetEnemyAvailableSpawnArroundPlayer( List<EnemySpawn> aEnemyList )
	{
		List<EnemySpawn> spawnArroundPlayerList = new List<EnemySpawn>();
		foreach ( var item in aEnemyList )
		{
			if ( item.CanSpawnArroundPlayer )
			{
				spawnArroundPlayerList.Add( item );
			}
		}
		return spawnArroundPlayerList;
	}

	private List<EnemySpawn> GetEnemyAvailableSpawnInSpawnPoint( List<EnemySpawn> aEnemyList )
	{
		List<EnemySpawn> spawnInSpawnPointList = new List<EnemySpawn>();
		foreach ( var item in aEnemyList )
		{
			if ( item.CanSpawnInSpawnPoint )
			{
				spawnInSpawnPointList.Add( item );
			}
		}
		return spawnInSpawnPointList;
	}

	/// <summary>
	/// Applies the same int.MaxValue hit as KillAllEnemies, but only to the controlled knight.
	/// </summary>
	public void KillKnight()
	{
		if ( CombatManager.Instance != null )
		{
			KnightController knight = CombatManager.Instance.GetControlledKnight();
			HitData hitData = new HitData( int.MaxValue, null, EPowerColor.NONE );
			knight.ReceiveHit( hitData );
		}
	}

	/// <summary>
	/// Like BoostKnightHP, assumes a CombatManager instance; each enemy receives a new
	/// crowd-control entry labelled "cheat freeze".
	/// </summary>
	public void StopAllEnemies()
	{
		List<CharacterController> enemyList = CombatManager.Instance.GetEnemyList();
		foreach ( CharacterController character in enemyList )
		{
			character.GetCrowdControlled( new CrowdControlledInfo( "cheat freeze" ) );
		}
	}

	/// <summary>
	/// Does nothing when no CombatManager singleton is instantiated, such as outside combat.
	/// </summary>
	public void WinBattle()
	{
		if(MonoSingleton<CombatManager>.IsInstantiated)
		{
			CombatManager.Instance.OnFightWon();
		}
	}
}
