/*
 * Populates the world map with combat encounters: it activates mission cubes from MissionSpawnList
 * according to progression, builds random battles at runtime from RandomBattleData templates,
 * restores or re-rolls touch points, and sets up the weekly boss. SpawnCombat() drives the whole
 * pass. Every placement goes through SpawnCombat(MissionData, CombatCube), which attaches the data
 * and activates the cube and its parent. A random battle is a MissionData created in memory. The
 * Generate* chain rolls its zones, waves and enemies, using weighted running-sum picks for enemies
 * and wave conditions. m_RandomMissionSelected is the only state carried between calls, and it
 * keeps random battles on distinct spawn cubes within one pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;

public class CombatSpawnManager : MonoBehaviour
{
	/// <summary>
	/// Each entry's target is read as a RandomBattleData template, and GetRandomBattle filters
	/// these templates by battle type and character level.
	/// </summary>
	public List<RData> RandomCombatDataList;
	/// <summary>
	/// Read in order: the first valid cube with an uncompleted mission is the current one, and
	/// every valid cube after it is spawned inactive. Null cubes and cubes without FightData are
	/// skipped by every pass.
	/// </summary>
	public List<CombatCube> MissionSpawnList;
	/// <summary>
	/// Cubes that random battles are placed on; its size bounds how many random battles can sit on
	/// distinct cubes in one pass.
	/// </summary>
	public List<CombatCube> RandomSpawnList;
	public CombatCube WeeklyBattleSpawnPoint;
	public List<TouchPointCube> TouchPointSpawnList;
	/// <summary>
	/// Number of easy, regular and hard random battles made per SpawnRandomBattle call. When their
	/// sum exceeds RandomSpawnList.Count, GetRandomAvailableSpawn clears its record, logs an error
	/// and starts reusing cubes.
	/// </summary>
	public int RandomEasyCombatSpawnMaxCount;
	public int RandomMediumCombatSpawnMaxCount;
	public int RandomHardCombatSpawnMaxCount;
	/// <summary>
	/// Holders whose target is instantiated over a random battle's cube, chosen by the battle type.
	/// </summary>
	public RData m_RandomMissionEasyIcon;
	public RData m_RandomMissionMediumIcon;
	public RData m_RandomMissionHardIcon;
	public int TouchPointSpawnMaxCount;

	/// <summary>
	/// Indices into RandomSpawnList already taken by random battles in the current pass. Cleared at
	/// the start of SpawnRandomBattle and whenever every index is taken.
	/// </summary>
	private List<int> m_RandomMissionSelected = new List<int>();

	/// <summary>
	/// Handles missions first. Outside the tutorial it then places random battles and touch points.
	/// The weekly boss is set up last, even while the tutorial is active.
	/// </summary>
	public void SpawnCombat()
	{
		SpawnCompletedMission();
		SpawnCurrentMissionCombat();		
		SpawnNextMissionsCombat();
		if(!TutorialManager.Instance.IsTutorialActive)
		{
			SpawnRandomBattle();
			ZoneProgressionManager _zoneProgressionManager = ProgressionManager.Instance.ZoneProgression;
			// While m_FirstTimeSerialized is set, touch points are re-rolled and the flag is
			// cleared. Every later pass restores them with SetTouchPointWithSave instead.
			if(_zoneProgressionManager.m_FirstTimeSerialized)
			{
				_zoneProgressionManager.RespawnTouchPoint();
				_zoneProgressionManager.m_FirstTimeSerialized = false;
			}
			else
			{
				_zoneProgressionManager.SetTouchPointWithSave();
			}
		}
		SpawnWeeklyBoss();
	}

	/// <summary>
	/// Activates only the cube returned by GetCurrentAvailableMission. During the tutorial that can
	/// be null when the next mission needs a later tutorial step, and then nothing is spawned here.
	/// </summary>
	private void SpawnCurrentMissionCombat()
	{
		CombatCube _availableMission = GetCurrentAvailableMission();
		if(_availableMission != null)
		{
			SpawnCombat(_availableMission.FightData, _availableMission);
			 _availableMission.SetActiveCombatCube();
		}
	}
	
	/// <summary>
	/// Returns the first valid cube whose mission is not completed, or the last list entry when
	/// none qualifies. Unlike GetCurrentAvailableMission it ignores tutorial steps. Example: with
	/// missions 0 and 1 completed and 2 not, it returns index 2.
	/// </summary>
	public CombatCube GetLastUnlockedMission()
	{
        int _missionBumberToReturn = MissionSpawnList.Count -1;
		for(int _i = 0; _i < MissionSpawnList.Count; _i++)
        {
            if(MissionSpawnList[_i] == null || MissionSpawnList[_i].FightData == null)
            {
                continue;
            }
			if(!ProgressionManager.Instance.IsMissionCompleted(MissionSpawnList[_i].FightData.Id))
			{
                _missionBumberToReturn = _i;
                break;
			}
        }
        return MissionSpawnList[_missionBumberToReturn];
	}

	/// <summary>
	/// Finds the same first uncompleted index, then spawns every valid cube after it as inactive.
	/// Example: with five cubes and 0 and 1 completed, the index is 2, so cubes 3 and 4 are spawned
	/// inactive. When all are completed the index becomes Count plus one and nothing is spawned.
	/// </summary>
	private void SpawnNextMissionsCombat()
	{
        int _currentMissionNumber = MissionSpawnList.Count;
		for(int _i = 0; _i < MissionSpawnList.Count; _i++)
		{
            if(MissionSpawnList[_i] == null || MissionSpawnList[_i].FightData == null)
            {
                continue;
            }
			MissionData _mission = MissionSpawnList[_i].FightData;
			if(!ProgressionManager.Instance.IsMissionCompleted(_mission.Id))
			{
                _currentMissionNumber = _i;
				break;
			}
		}

        // Steps past the current mission itself, which SpawnCurrentMissionCombat handles.
        _currentMissionNumber++;

		for(int _i = _currentMissionNumber; _i < MissionSpawnList.Count; _i++)
		{
			if(MissionSpawnList[_i] != null && MissionSpawnList[_i].FightData != null)
			{
				SpawnCombat(MissionSpawnList[_i].FightData, MissionSpawnList[_i]);
				MissionSpawnList[_i].SetInactiveCombatCube();
			}
		}
	}

	/// <summary>
	/// Spawns and marks as completed every valid cube whose mission is completed, whatever its
	/// position in the list.
	/// </summary>
	private void SpawnCompletedMission()
	{
		foreach(CombatCube _combatCube in MissionSpawnList)
		{
			if(_combatCube != null && _combatCube.FightData != null)
			{
	            MissionData _mission = _combatCube.FightData;
	            if (ProgressionManager.Instance.IsMissionCompleted(_mission.Id))
	            {
	                SpawnCombat(_mission, _combatCube);
	                _combatCube.SetCompletedCombatCube();
	            }
			}
		}
	}

	/// <summary>
	/// Returns the first valid cube with an uncompleted mission whose MinimumTutorialStep has been
	/// reached, or any uncompleted one when the tutorial is not active. Returns null if no cube
	/// qualifies or if TutorialManager is not instantiated.
	/// </summary>
	public CombatCube GetCurrentAvailableMission()
	{
        CombatCube _missionToReturn = null;
		foreach(CombatCube _combatCube in MissionSpawnList)
		{
			if(_combatCube != null && _combatCube.FightData != null)
			{
	            MissionData _mission = _combatCube.FightData;
	            bool _missionIsCompleted = ProgressionManager.Instance.IsMissionCompleted(_mission.Id);
                ETutorialStep _currentTutorialStep = TutorialManager.Instance.GetCurrentMainStep();
                ETutorialStep _missionMinimumStep = _combatCube.FightData.MinimumTutorialStep;
                if (!_missionIsCompleted && TutorialManager.IsInstantiated &&
                    (_currentTutorialStep >= _missionMinimumStep || !TutorialManager.Instance.IsTutorialActive))
	            {
                    _missionToReturn = _combatCube;
	                break;
	            }
			}
		}
        return _missionToReturn;
	}

	/// <summary>
	/// Shared by mission and random-battle placement. It logs a breadcrumb with the mission name
	/// ID, binds the data to the cube, and activates both the cube and its parent, since an
	/// inactive parent would keep the cube hidden.
	/// </summary>
	public void SpawnCombat(MissionData aMissionData, CombatCube aCombatCube)
	{
		CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_MissionNodeUnlockBC + aMissionData.m_MissionNameID);
		aCombatCube.FightData = aMissionData;
		aCombatCube.gameObject.SetActive(true);
		aCombatCube.transform.parent.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Draws random indices until it finds one not in m_RandomMissionSelected, then records that
	/// index and returns its cube. If every index is already taken, the record is cleared first so
	/// the loop can end, and cubes get reused.
	/// </summary>
	private CombatCube GetRandomAvailableSpawn()
	{
		if(m_RandomMissionSelected.Count >= RandomSpawnList.Count)
		{
			m_RandomMissionSelected.Clear();
			Debug.LogError("CombatSpawnManager::GetRandomAvailableSpawn. Number in RandomCombatSpawnMaxCount is bigger than what the array contains");
		}
		
		bool _isFound = false;
		int _randomSelected = 0;
		while(!_isFound)
		{
			_randomSelected = UnityEngine.Random.Range(0, RandomSpawnList.Count);
			bool _isSpawnExist = false;
			for(int _randomSelectedIndex =0; _randomSelectedIndex < m_RandomMissionSelected.Count; _randomSelectedIndex++)
			{
				if(m_RandomMissionSelected[_randomSelectedIndex] == _randomSelected)
				{
					_isSpawnExist = true;
					break;
				}
			}
			
			if(!_isSpawnExist)
			{
				_isFound = true;
			}
		}
		m_RandomMissionSelected.Add(_randomSelected);
		return RandomSpawnList[_randomSelected];
	}
	
	/// <summary>
	/// Clearing the record first makes each pass start with all cubes free. Easy battles are placed
	/// first, then regular, then hard, each using its own max count.
	/// </summary>
	private void SpawnRandomBattle()
	{
		m_RandomMissionSelected.Clear();
		for(int _i = 0; _i < RandomEasyCombatSpawnMaxCount; _i++)
		{
			RandomBattleData _randomBattleData = (RandomBattleData)GetRandomBattle(EBattleType.EASY);
			AddRandomMission(_randomBattleData);
		}
		
		for(int _i = 0; _i < RandomMediumCombatSpawnMaxCount; _i++)
		{
			RandomBattleData _randomBattleData = (RandomBattleData)GetRandomBattle(EBattleType.REGULAR);
			AddRandomMission(_randomBattleData);
		}
		
		for(int _i = 0; _i < RandomHardCombatSpawnMaxCount; _i++)
		{
			RandomBattleData _randomBattleData = (RandomBattleData)GetRandomBattle(EBattleType.HARD);
			AddRandomMission(_randomBattleData);
		}
	}
	
	/// <summary>
	/// Builds a mission in memory from the template. Title and description IDs are picked from the
	/// template lists and are null when a list is empty. The miniboss is read back from the
	/// generated zones, so GenerateCombatZoneConfig must run before GetMiniBossEnemy.
	/// </summary>
	private void AddRandomMission(RandomBattleData aRandomBattleData)
	{
		MissionData _myRandomMission = ScriptableObject.CreateInstance("MissionData") as MissionData;
		_myRandomMission.name = "RandomMission : " + aRandomBattleData.m_Scene.ToString();
		_myRandomMission.m_MissionNameID = GetRandomLocID(aRandomBattleData.BattleText.m_TitleID);
		_myRandomMission.m_MissionDescriptionID = GetRandomLocID(aRandomBattleData.BattleText.m_DescriptionID);
		_myRandomMission.m_Scene = aRandomBattleData.m_Scene;
		_myRandomMission.EndBattleLoot = 0;
		_myRandomMission.BattleType = aRandomBattleData.BattleType;
		_myRandomMission.BattleLevelRequirement = aRandomBattleData.RecommendedLevel;
		_myRandomMission.m_CombatZoneConfigList = GenerateCombatZoneConfig(aRandomBattleData);
		_myRandomMission.m_IntroSequence = aRandomBattleData.m_IntroSequence;
		_myRandomMission.MinibossEnemyType = GetMiniBossEnemy(_myRandomMission.m_CombatZoneConfigList);
		
		// End XP and end loot are zero; reward data comes only from the copied first-time and
		// regular loot table lists.
		_myRandomMission.EndBattleXP = 0;
		_myRandomMission.m_FirstTimeLootTableList = aRandomBattleData.m_FirstTimeLootTableList;
		_myRandomMission.m_LootTableList = aRandomBattleData.m_LootTableList;

		_myRandomMission.m_IsRandomBattle = true;

		// Takes a cube not yet used in this pass.
		CombatCube combatCube = GetRandomAvailableSpawn();
		SpawnCombat(_myRandomMission, combatCube);
		
		GameObject _missionIconPrefab = null;
		// Any battle type other than EASY, REGULAR or HARD falls back to the easy icon.
		switch(_myRandomMission.BattleType)
		{
			case EBattleType.EASY:
				_missionIconPrefab = Instantiate(m_RandomMissionEasyIcon.target) as GameObject;
				break;
				
			case EBattleType.REGULAR:
				_missionIconPrefab = Instantiate(m_RandomMissionMediumIcon.target) as GameObject;
				break;
				
			case EBattleType.HARD:
				_missionIconPrefab = Instantiate(m_RandomMissionHardIcon.target) as GameObject;
				break;
				
			default:
				_missionIconPrefab = Instantiate(m_RandomMissionEasyIcon.target) as GameObject;
				break;
		}
		
		// Parenting to the cube and zeroing the local position puts the icon at the cube's origin.
		_missionIconPrefab.transform.SetParent(combatCube.gameObject.transform);
		_missionIconPrefab.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Each iteration activates a uniformly chosen touch point. Picks may repeat, so fewer than
	/// aMaxTouchPointCount distinct points can end up active, and points that were already active
	/// stay active.
	/// </summary>
	public void SpawnTouchPoint(int aMaxTouchPointCount)
	{
		for(int _i = 0; _i < aMaxTouchPointCount; _i++)
		{
			TouchPointSpawnList[UnityEngine.Random.Range(0, TouchPointSpawnList.Count)].gameObject.SetActive(true);
		}	
	}
	
	/// <summary>
	/// Sets every touch point to the same active state; with the default value it hides them all.
	/// </summary>
	public void ResetTouchPoint(bool aIsActive = false)
	{
		for(int _i = 0; _i < TouchPointSpawnList.Count; _i++)
		{
			TouchPointSpawnList[_i].gameObject.SetActive(aIsActive);
		}		
	}
	
	/// <summary>
	/// Reads the miniboss back from the last zone. It takes the last wave's first spawn-point
	/// entry, which GenerateEliteEnemyWave sets to the miniboss, or else that wave's first
	/// around-player enemy. If the zone has no waves, it takes the zone's first initial enemy,
	/// which can be NONE.
	/// </summary>
	private EEnemy GetMiniBossEnemy(List<CombatZoneConfig> aCombatZoneConfig)
	{
		CombatZoneConfig _lastCombatZoneConfig = aCombatZoneConfig[aCombatZoneConfig.Count - 1];
		if(_lastCombatZoneConfig.m_EnemyWaveList.Count > 0)
		{
			EnemyWave _lastEnemyWave = _lastCombatZoneConfig.m_EnemyWaveList[_lastCombatZoneConfig.m_EnemyWaveList.Count - 1];
			if(_lastEnemyWave.EnemyInfo.Count > 0)
			{
				return _lastEnemyWave.EnemyInfo[0].Enemy;
			}
			return _lastEnemyWave.EnemyToSpawnAroundPlayer[0];
		}
		return _lastCombatZoneConfig.m_InitialEnemyList[0];
	}
	
	/// <summary>
	/// Uniform pick from the list; returns null when the list is empty.
	/// </summary>
	private LocalizationID GetRandomLocID(List<LocalizationID> aLocIDList)
	{
		if(aLocIDList.Count > 0)
			return aLocIDList[UnityEngine.Random.Range(0, aLocIDList.Count)];
		else 
			return null;
	}
	
	/// <summary>
	/// Collects templates of the requested type whose RecommendedLevel does not exceed the
	/// character level, then picks one uniformly. Example: at level 5, an easy template at level 3
	/// qualifies and one at level 7 does not.
	/// </summary>
	private RandomBattleData GetRandomBattle(EBattleType aType)
	{	
		List<RandomBattleData> _validRandomBattleList = new List<RandomBattleData>();		
		RandomBattleData _randomBattleData = null;
		foreach(RData _randomBattle in RandomCombatDataList)
		{
			_randomBattleData = _randomBattle.target as RandomBattleData;
			if(_randomBattleData.RecommendedLevel <= CharacterLevelManager.Instance.CharacterLevel && aType == _randomBattleData.BattleType)
				_validRandomBattleList.Add(_randomBattleData);
		}
		
		int _validIndex = UnityEngine.Random.Range(0, _validRandomBattleList.Count);
		RandomBattleData _battleData = _validRandomBattleList[_validIndex];
		return _battleData;
	}
	
	/// <summary>
	/// The int overload of Random.Range excludes Max. With Min 2 and Max 4, the zone count is 2 or
	/// 3. Only the last zone is generated with aEnd set, so each mission gets at most one elite
	/// wave.
	/// </summary>
	private List<CombatZoneConfig> GenerateCombatZoneConfig(RandomBattleData aRandomBattle)
	{
		List<CombatZoneConfig> _combatZoneConfigList = new List<CombatZoneConfig>();
		
		int _combatZonesCount = UnityEngine.Random.Range((int)aRandomBattle.CombatZonesCount.Min, (int)aRandomBattle.CombatZonesCount.Max);
		
		for(int _i = 0; _i < _combatZonesCount;_i++)
		{
			if(_i == _combatZonesCount - 1)
			{
				_combatZoneConfigList.Add(GenerateCombatTileConfig(aRandomBattle, true));	
			}
			else
			{
				_combatZoneConfigList.Add(GenerateCombatTileConfig(aRandomBattle));	
			}
		}
		
		return _combatZoneConfigList;
	}
	
	/// <summary>
	/// Fills the zone with initial enemies, then a rolled number of waves. The last wave of the end
	/// zone becomes the elite wave when the template lists minibosses. The last wave of every zone
	/// is then forced to KILL_ALL_ENEMIES, overriding any rolled condition.
	/// </summary>
	private CombatZoneConfig GenerateCombatTileConfig(RandomBattleData aRandomBattle, bool aEnd = false)
	{
		CombatZoneConfig _combatTile = new CombatZoneConfig();
		GenerateInitialEnemySpawn(aRandomBattle, _combatTile);
		
		int _enemyWaveCount = UnityEngine.Random.Range((int)aRandomBattle.EnemyWaveSpawn.Min, (int)aRandomBattle.EnemyWaveSpawn.Max);
		for(int _i = 0; _i < _enemyWaveCount; _i++)
		{
			if(_i == _enemyWaveCount - 1 && aRandomBattle.MiniBossEnemy.Count > 0 && aEnd)
				_combatTile.m_EnemyWaveList.Add(GenerateEliteEnemyWave(aRandomBattle, _combatTile));
			else
				_combatTile.m_EnemyWaveList.Add(GenerateEnemyWave(aRandomBattle, _combatTile));
		}
		_combatTile.m_EnemyWaveList[_combatTile.m_EnemyWaveList.Count -1].NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		return _combatTile;
	}
	
	/// <summary>
	/// Each initial slot rolls a float from 0 to 1 and gets a weighted enemy only when the roll is
	/// at least EnemyChanceToSpawn.Min; otherwise the slot holds NONE. Example: with Min 0.3, a
	/// roll of 0.2 leaves the slot NONE and 0.5 fills it. NONE slots stay in the list, and
	/// HasInitialSpawn ignores them.
	/// </summary>
	private void GenerateInitialEnemySpawn(RandomBattleData aRandomBattle, CombatZoneConfig aCombatTile)
	{
		int _initialEnemySpawnCount = UnityEngine.Random.Range((int)aRandomBattle.InitialEnemySpawn.Min, (int)aRandomBattle.InitialEnemySpawn.Max);
		aCombatTile.m_InitialEnemyList = new List<EEnemy>(_initialEnemySpawnCount);
		
		for(int _i = 0; _i < _initialEnemySpawnCount; _i++)
		{
			bool _chanceToSpawn = false;
			if(UnityEngine.Random.Range(0.0f, 1f) >= aRandomBattle.EnemyChanceToSpawn.Min)
			{
				_chanceToSpawn = true;
			}
			
			EEnemy _enemyType = EEnemy.NONE;
			if(_chanceToSpawn)
			{
				_enemyType = GetRandomEnemyToSpawn(aRandomBattle.EnemyAvailableForFight);
			}
			aCombatTile.m_InitialEnemyList.Add(_enemyType);
		}
	}
	
	/// <summary>
	/// Splits the template's enemies into around-player and spawn-point pools. It rolls delays with
	/// the float overload, which includes Max, and picks a weighted next-wave condition. Then it
	/// fills the wave from the pool that matches the uniformly chosen wave type.
	/// </summary>
	private EnemyWave GenerateEnemyWave(RandomBattleData aRandomBattle, CombatZoneConfig aCombatTile)
	{
		List<EnemySpawn> _enemyAvailableArroundPlayer = GetEnemyAvailableSpawnArroundPlayer(aRandomBattle.EnemyAvailableForFight);
		List<EnemySpawn> _enemyAvailableSpawnPoint = GetEnemyAvailableSpawnInSpawnPoint(aRandomBattle.EnemyAvailableForFight);
		
		EnemyWave _enemyWave = new EnemyWave();
		_enemyWave.WaveType = GetRandomWaveType();
		_enemyWave.DelayBetweenSpawn = UnityEngine.Random.Range(aRandomBattle.EnemyDelayBetweenSpawn.Min, aRandomBattle.EnemyDelayBetweenSpawn.Max);
		_enemyWave.NextWaveDelay = UnityEngine.Random.Range(aRandomBattle.EnemyNextWaveDelay.Min, aRandomBattle.EnemyNextWaveDelay.Max);
		_enemyWave.NextWaveCondition = GetRandomWaveCondition(aRandomBattle.WaveTypeProbabilityList);
		_enemyWave.EnemyInfo = new List<EnemySpawnData>();	
		
		if(_enemyWave.WaveType == EWaveType.SPAWN_AROUND_PLAYER)
		{
			GenerateSpawnArroundPlayerWave(aRandomBattle, _enemyWave, _enemyAvailableArroundPlayer);
		}
		else
		{
			GenerateSpawnInSpawnPointWave(aRandomBattle, _enemyWave, aCombatTile, _enemyAvailableSpawnPoint);
		}
		return _enemyWave;
	}
	
	/// <summary>
	/// Generates a normal spawn-point wave, then overwrites its first entry with a miniboss that
	/// always spawns and is flagged elite. Bonus percent ranges come from the elite miniboss
	/// settings when the chosen enemy is itself elite, and from the plain miniboss settings
	/// otherwise. Entry 0 exists only when the rolled enemy quantity is at least one.
	/// </summary>
	private EnemyWave GenerateEliteEnemyWave(RandomBattleData aRandomBattle, CombatZoneConfig aCombatTile)
	{
		List<EnemySpawn> _enemyAvailableSpawnPoint = GetEnemyAvailableSpawnInSpawnPoint(aRandomBattle.EnemyAvailableForFight);
		
		EnemyWave _enemyWave = new EnemyWave();
		_enemyWave.WaveType = EWaveType.USE_SPAWN_POINTS;
		_enemyWave.DelayBetweenSpawn = UnityEngine.Random.Range(aRandomBattle.EnemyDelayBetweenSpawn.Min, aRandomBattle.EnemyDelayBetweenSpawn.Max);
		_enemyWave.NextWaveDelay = UnityEngine.Random.Range(aRandomBattle.EnemyNextWaveDelay.Min, aRandomBattle.EnemyNextWaveDelay.Max);
		_enemyWave.NextWaveCondition = ENextWaveCondition.KILL_ALL_ENEMIES;
		_enemyWave.EnemyInfo = new List<EnemySpawnData>();
		
		GenerateSpawnInSpawnPointWave(aRandomBattle, _enemyWave, aCombatTile, _enemyAvailableSpawnPoint);
		_enemyWave.EnemyInfo[0].ChanceToSpawn = 1f;
		_enemyWave.EnemyInfo[0].IsElite = true;
		_enemyWave.EnemyInfo[0].Enemy = GetRandomMinibossEnemy(aRandomBattle.MiniBossEnemy);
		if(EnemyConfigManager.Instance.IsElite(_enemyWave.EnemyInfo[0].Enemy))
		{
			_enemyWave.EnemyInfo[0].EliteHealthBonusPercent = UnityEngine.Random.Range(EnemyConfigManager.Instance.MiniBossEliteHealthBonusPercent.Min, EnemyConfigManager.Instance.MiniBossEliteHealthBonusPercent.Max);
			_enemyWave.EnemyInfo[0].EliteAttackBonusPercent = UnityEngine.Random.Range(EnemyConfigManager.Instance.MiniBossEliteAttackBonusPercent.Min, EnemyConfigManager.Instance.MiniBossEliteAttackBonusPercent.Max);
			_enemyWave.EnemyInfo[0].EliteSizeBonusPercent = UnityEngine.Random.Range(EnemyConfigManager.Instance.MiniBossEliteSizeBonusPercent.Min, EnemyConfigManager.Instance.MiniBossEliteSizeBonusPercent.Max);
		}
		else
		{
			_enemyWave.EnemyInfo[0].EliteHealthBonusPercent = UnityEngine.Random.Range(EnemyConfigManager.Instance.MiniBossHealthBonusPercent.Min, EnemyConfigManager.Instance.MiniBossHealthBonusPercent.Max);
			_enemyWave.EnemyInfo[0].EliteAttackBonusPercent = UnityEngine.Random.Range(EnemyConfigManager.Instance.MiniBossAttackBonusPercent.Min, EnemyConfigManager.Instance.MiniBossAttackBonusPercent.Max);
			_enemyWave.EnemyInfo[0].EliteSizeBonusPercent = UnityEngine.Random.Range(EnemyConfigManager.Instance.MiniBossSizeBonusPercent.Min, EnemyConfigManager.Instance.MiniBossSizeBonusPercent.Max);
		}
		
		return _enemyWave;
	}
	
	private EEnemy GetRandomMinibossEnemy(List<EEnemy> aMinibossList)
	{
		return aMinibossList[UnityEngine.Random.Range(0, aMinibossList.Count)];
	}
	
	/// <summary>
	/// Works on a copy of the pool so that removing elites affects only this wave. Each enemy gets
	/// a distinct spawn-point index from 0 to the enemy count minus one, and that index is removed
	/// from the list; with three enemies, picking 1 leaves 0 and 2. Once elite picks reach
	/// MaxEliteMinionInAWave, every elite is removed from the copy, so later picks are not elite.
	/// </summary>
	private void GenerateSpawnInSpawnPointWave(RandomBattleData aRandomBattle, EnemyWave aWave, CombatZoneConfig aCombatTile, List<EnemySpawn> aEnemyAvailable)
	{
		List<EnemySpawn> _enemyAvailable = new List<EnemySpawn>(aEnemyAvailable);
		int _enemyEliteCount = 0;
		
		int _enemyCount = UnityEngine.Random.Range((int)aRandomBattle.EnemyQuantityToSpawn.Min, (int)aRandomBattle.EnemyQuantityToSpawn.Max);
		aWave.QuantityToSpawn = _enemyCount;
		List<int> _spawnList = Enumerable.Range(0, _enemyCount).ToList();
		
		for(int _i = 0; _i < _enemyCount; _i++)
		{
			EEnemy _enemyType = GetRandomEnemyToSpawn(_enemyAvailable);
			EnemySpawnData _enemySpawnData = new EnemySpawnData();
			_enemySpawnData.ChanceToSpawn = UnityEngine.Random.Range(aRandomBattle.EnemyChanceToSpawn.Min, aRandomBattle.EnemyChanceToSpawn.Max);
			_enemySpawnData.Enemy = _enemyType;
			_enemySpawnData.SpawnPointToUse = _spawnList[UnityEngine.Random.Range(0 , _spawnList.Count)];
			aWave.EnemyInfo.Add(_enemySpawnData);
			_spawnList.Remove(_enemySpawnData.SpawnPointToUse);
			
			if(EnemyConfigManager.Instance.IsElite(_enemyType))
			{
				_enemyEliteCount ++;
				if(_enemyEliteCount >= aRandomBattle.MaxEliteMinionInAWave)
				{
					RemoveEliteEnemyFromAvailableEnemy(_enemyAvailable);
				}
			}
		}
	}
	
	/// <summary>
	/// Walks backwards so that removing an entry does not shift the entries still to be checked.
	/// </summary>
	private void RemoveEliteEnemyFromAvailableEnemy(List<EnemySpawn> aEnemyAvailable)
	{
		for(int _i = aEnemyAvailable.Count-1; _i >= 0; _i--)
		{
			if(EnemyConfigManager.Instance.IsElite(aEnemyAvailable[_i].Enemy))
			{
				aEnemyAvailable.Remove(aEnemyAvailable[_i]);
			}
		}
	}


	/// <summary>
	/// Uses the same elite cap as the spawn-point version. Here enemies go into
	/// EnemyToSpawnAroundPlayer with no spawn-point index, and a spawn radius is rolled from the
	/// int range, which excludes Max.
	/// </summary>
	private void GenerateSpawnArroundPlayerWave(RandomBattleData aRandomBattle, EnemyWave aWave, List<EnemySpawn> aEnemyAvailable)
	{
		List<EnemySpawn> _enemyAvailable = new List<EnemySpawn>(aEnemyAvailable);
		int _enemyEliteCount = 0;
		
		int _enemyCount = UnityEngine.Random.Range((int)aRandomBattle.EnemyQuantityToSpawn.Min, (int)aRandomBattle.EnemyQuantityToSpawn.Max);
		aWave.SpawnRadius = UnityEngine.Random.Range((int)aRandomBattle.EnemySpawnRadius.Min, (int)aRandomBattle.EnemySpawnRadius.Max);
		aWave.EnemyToSpawnAroundPlayer = new List<EEnemy>();
		for(int _i = 0; _i < _enemyCount; _i++)
		{
			EEnemy _enemyType = GetRandomEnemyToSpawn(_enemyAvailable);
			aWave.EnemyToSpawnAroundPlayer.Add(_enemyType);
			
			if(EnemyConfigManager.Instance.IsElite(_enemyType))
			{
				_enemyEliteCount ++;
				if(_enemyEliteCount >= aRandomBattle.MaxEliteMinionInAWave)
				{
					RemoveEliteEnemyFromAvailableEnemy(_enemyAvailable);
				}
			}
		}
	}
	
	/// <summary>
	/// Weighted pick by Probability: a roll from 0 to the total is matched against running sums.
	/// Example: weights 1 and 3 give a total of 4. A roll of 2.5 is past the first sum of 1 but
	/// within the second sum of 4, so the second enemy is returned. An empty list yields NONE.
	/// </summary>
	private EEnemy GetRandomEnemyToSpawn(List<EnemySpawn> aEnemyList)
	{
		float _totalProbability = 0f;
		float _currentProbability = 0f;
		
		foreach(EnemySpawn _enemy in aEnemyList)
		{
			_totalProbability += _enemy.Probability;
		}
		
		float _enemyListProbability = UnityEngine.Random.Range(0f, _totalProbability);
		for(int _i = 0; _i < aEnemyList.Count; _i++)
		{
			_currentProbability += aEnemyList[_i].Probability;
			if(_currentProbability >= _enemyListProbability)
			{
				return aEnemyList[_i].Enemy;
			}
		}
		
		return EEnemy.NONE;
	}
	
	/// <summary>
	/// Every EWaveType value is equally likely.
	/// </summary>
	private EWaveType GetRandomWaveType()
	{
		var v = Enum.GetValues(typeof(EWaveType));
		return (EWaveType)v.GetValue(UnityEngine.Random.Range(0, v.Length));
	}
	
	/// <summary>
	/// Uses the same running-sum pick as GetRandomEnemyToSpawn and returns the WaveType field of
	/// the chosen entry.
	/// </summary>
	private ENextWaveCondition GetRandomWaveCondition(List<NextWaveConditionProbability> aNextWaveConditionProbability)
	{
		float _totalProbability = 0f;
		float _currentProbability = 0f;
		
		foreach(NextWaveConditionProbability _info in aNextWaveConditionProbability)
		{
			_totalProbability += _info.Probability;
		}
		
		float _nextWaveConditionProbability = UnityEngine.Random.Range(0f, _totalProbability);
		int _i = 0;
		for(_i = 0; _i < aNextWaveConditionProbability.Count; _i++)
		{
			_currentProbability += aNextWaveConditionProbability[_i].Probability;
			if(_currentProbability >= _nextWaveConditionProbability)
			{
				break;
			}
		}
		
		return aNextWaveConditionProbability[_i].WaveType;
	}
	
	/// <summary>
	/// Keeps the entries flagged for around-player spawning; the next method does the same for
	/// CanSpawnInSpawnPoint.
	/// </summary>
	private List<EnemySpawn> GetEnemyAvailableSpawnArroundPlayer(List<EnemySpawn> aEnemyList)
	{
		List<EnemySpawn> _validEnemy = new List<EnemySpawn>();
		
		foreach(EnemySpawn _enemy in aEnemyList)
		{
			if(_enemy.CanSpawnArroundPlayer)
			{
				_validEnemy.Add(_enemy);	
			}
		}
		return _validEnemy;
	}
	
	private List<EnemySpawn> GetEnemyAvailableSpawnInSpawnPoint(List<EnemySpawn> aEnemyList)
	{
		List<EnemySpawn> _validEnemy = new List<EnemySpawn>();
		
		foreach(EnemySpawn _enemy in aEnemyList)
		{
			if(_enemy.CanSpawnInSpawnPoint)
			{
				_validEnemy.Add(_enemy);	
			}
		}
		return _validEnemy;
	}
	
	/// <summary>
	/// Picks a newly generated boss when BossProgressionManager asks for one. Otherwise it takes
	/// the current boss if not yet beaten, or else NONE, which hides the spawn point. A new boss
	/// also makes the map camera show its location, and a visible boss gets a compass entry when
	/// the world map HUD screen exists.
	/// </summary>
	private void SpawnWeeklyBoss()
	{
		EEnemy _bossEnemy = EEnemy.NONE;
		bool _isNewBoss = false;
		if (ProgressionManager.Instance.BossProgressionManager.IsNeedToSpawnNewWeeklyBoss())
		{
			_isNewBoss = true;
			_bossEnemy = ProgressionManager.Instance.BossProgressionManager.GenerateNewWeeklyBoss();
		}
		else if (!ProgressionManager.Instance.BossProgressionManager.m_IsCurrentWeeklyBossBeaten)
		{
			_bossEnemy = ProgressionManager.Instance.BossProgressionManager.m_CurrentWeeklyBoss;
		}
		
		if(_bossEnemy == EEnemy.NONE)
		{
			WeeklyBattleSpawnPoint.gameObject.SetActive(false);
		}
		else
		{
			if(_isNewBoss)
			{
				ShowBossLocation();
			}
			WeeklyBattleSpawnPoint.gameObject.SetActive(true);
			WorldMapHUD _worldMapHUD = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.WorldMapHUD].m_Screen ) as WorldMapHUD;
			if (_worldMapHUD != null)
			{
				_worldMapHUD.AddCompass(WeeklyBattleSpawnPoint.transform, true);
			}
		}
		
		Debug.Log("BOSS IS " + _bossEnemy);
		
		// Written even when the boss is NONE, into the first initial-enemy slot of the first zone.
		// That mission data must therefore hold at least one zone with one initial enemy.
		MissionData _weeklyBossesMission = WeeklyBattleSpawnPoint.FightData;
		_weeklyBossesMission.m_CombatZoneConfigList[0].m_InitialEnemyList[0] = _bossEnemy;
		_weeklyBossesMission.m_IsWeeklyBoss = true;
	}
	
	/// <summary>
	/// Uses the WorldCam on the main camera to show the weekly spawn point's location.
	/// </summary>
	private void ShowBossLocation()
	{
		WorldCam _cam = Camera.main.GetComponent<WorldCam>();
		_cam.ShowMapLocation(WeeklyBattleSpawnPoint.transform, true);
	}

}
