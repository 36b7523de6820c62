/*
 * Runs a mission's fights zone by zone: it counts the fight zones from the mission data,
 * pre-places a zone's opening enemies, and starts that zone's fight when the player reaches it. It
 * plays an optional intro cutscene, runs the wave coroutines, and waits until no enemies remain
 * before spawning a loot chest. Fight progress is tracked by the last fight tile index and the
 * count of fights left. The expected order is PrepareForScene, then SetMissionData, then
 * LoadingDone; after that ReachedCombatZone is called once per zone. Other systems follow progress
 * through the events and can suspend wave spawning with PauseEnemySpawning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class EnemySpawnManager : MonoSingleton<EnemySpawnManager>
{
	public event System.Action<int> OnChestOpened;
	public event System.Action<int> ReachNewBattleZone;
	public event System.Action OnFightDone;
	public event System.Action<EWaveType, int> OnWaveSpawnBegin;
	public event System.Action<EWaveType, int> OnWaveSpawnEnd;
	public event System.Action<EWaveType, int> OnWaveCompleted;
	public event System.Action OnChestSpawn;
	MissionData mMissionData = null;
	CombatZone mCurrentCombatZone = null;

	/// <summary>
	/// Opening enemies for the next fight zone, created with physics disabled and not yet fighting;
	/// OnDialogOver enables them and then empties the list.
	/// </summary>
	List<EnemyController> mInitialSpawns = new List<EnemyController>();

	List<LootChest> mChest = new List<LootChest>();
	
	GameObject mNextBattleArrow = null;

	BossCutsceneController m_CombatIntroCutScene;

	/// <summary>
	/// Index of the last zone whose fight or dialog began; -1 means none, so GetNextFightIndex
	/// starts scanning at zone 0.
	/// </summary>
	int mLastFightTileIndex = -1;

	/// <summary>
	/// Fights not yet started, counted down in OnDialogOver; FightDoneCount and AreAllFightDone are
	/// derived from it and mTotalFight.
	/// </summary>
	int mFightLeft = 0;
	int mTotalFight = 0;
	int mEnemyLevel = 1;
	bool mIsFightOngoing = false;
	bool mPauseEnemySpawning = false;

	public int CountOfChickenDropByCombat = 3;
	[Range(0,1)]
	public float PercentRegainByChicken = 0.3f;

	/// <summary>
	/// The chest most recently added, or null when every chest has been collected or unloaded.
	/// </summary>
	public LootChest LastChestSpawned {
		get { return (mChest.Count > 0) ? mChest[mChest.Count-1] : null;}
	}
	
	protected override void Init()
	{
	}

	/// <summary>
	/// Returns the manager to its pre-mission state and stops any running wave or wait coroutines,
	/// so the fight counters and tile index start clean for SetMissionData.
	/// </summary>
	public void PrepareForScene()
	{	
		StopAllCoroutines();

		mInitialSpawns = new List<EnemyController>();
		
		mMissionData = null;
		
		mCurrentCombatZone = null;
		
		mChest.Clear();

		mNextBattleArrow = null;
		
		mLastFightTileIndex = -1;

		mFightLeft = 0;
		mTotalFight = 0;
		
		mIsFightOngoing = false;
		mPauseEnemySpawning = false;
		
		mEnemyLevel = 1;
	}

	public void LoadingDone ()
	{
		// Pre-places the first fight zone's opening enemies once the scene is loaded, so they are
		// already standing there when the player arrives.
		int index = GetNextFightIndex();
		if(index != -1)
		{
			if(mMissionData.m_CombatZoneConfigList[index].HasInitialSpawn())
			{
				SpawnNextInitialSpawn(mMissionData.m_IsWeeklyBoss);
			}
		}	
	}
	
	public void UnloadFight()
	{
		// Returns each chest to the pool and detaches both possible collect handlers, because a
		// chest may have been wired to either one.
		for(int i = 0; i < mChest.Count; ++i)
		{
			FXManager.Instance.AddToPool(mChest[i].gameObject, "CombatGeneric");
			mChest[i].OnChestCollected -= OnChestCollected;
			mChest[i].OnChestCollected -= OnLastChestCollected;
		}	
		mChest.Clear();	
		StopAllCoroutines();
	}
	
	public void SetMissionData(MissionData aMissionData)
	{
		mMissionData = aMissionData;
		
		// Adds to the current counts rather than resetting them, which is why PrepareForScene must
		// zero them first. Example: zones [fight, none, fight] add 2 to both counters.
		for(int i = mMissionData.m_CombatZoneConfigList.Count-1; i >= 0; -- i)
		{
			if(mMissionData.m_CombatZoneConfigList[i].HasFight())
			{
				mFightLeft++;
				mTotalFight++;
			}
		}

		// Raised with -1 to signal that no zone has been reached yet.
		if(ReachNewBattleZone != null)
		{
			ReachNewBattleZone(-1);
		}
	}

	public void SetEnemyLevel(int aEnemyLevel)
	{
		mEnemyLevel = aEnemyLevel;
	}

	public int GetNextFightIndex()
	{
		// Scans forward from the zone after the last fight. Example: with mLastFightTileIndex 0
		// and zones [fight, none, fight], it returns 2; it returns -1 when no fight zone is left.
		for (int i = mLastFightTileIndex + 1;
				i < mMissionData.m_CombatZoneConfigList.Count; i++)
		{
			if (mMissionData.m_CombatZoneConfigList[i].HasFight())
			{
				return i;
			}
		}
		return -1;
	}

	public List<EEnemy> GetInitialSpawnForTile(int aTileIndex)
	{
		return mMissionData.m_CombatZoneConfigList[aTileIndex].m_InitialEnemyList;
	}

	public List<EnemyWave> GetWaveListForTile(int aTileIndex)
	{
		if(mMissionData.m_CombatZoneConfigList[aTileIndex].HasWave())
		{
			return mMissionData.m_CombatZoneConfigList[aTileIndex].m_EnemyWaveList;
		}
		// Null when the zone has no waves; SpawnWaves treats a null list as having no waves.
		return null;
	}

	public bool DoesZoneHaveFight(int aTileIndex)
	{
		if(!mMissionData.m_CombatZoneConfigList[aTileIndex].HasFight())
		{
			return false;
		}
		
		return true;
	}

	public bool combatZoneHaveInitialSpawn(int aTileIndex)
	{
		if(!mMissionData.m_CombatZoneConfigList[aTileIndex].HasInitialSpawn())
		{
			return false;
		}
		
		return true;
	}

	private bool StartZoneDialog(int aTileIndex)
	{
		// if data attached to zone
		EnemyData lEnemyWithDialog = mMissionData.m_CombatZoneConfigList[aTileIndex].GetEnemyWithDialog();
		if (lEnemyWithDialog != null)
		{
			CombatZone lZone = CombatManager.Instance.GetCombatZoneAtIndex(aTileIndex);
			m_CombatIntroCutScene = FXManager.Instance.PlayFX(lEnemyWithDialog.m_IntroCutScene, lZone.m_Center.position).GetComponent<BossCutsceneController>();

			NewCutsceneController lNewCutscene = m_CombatIntroCutScene.gameObject.GetComponent<NewCutsceneController>();
			if ( lNewCutscene != null )
			{
				lNewCutscene.m_OnCutsceneEnd += IntroDialogCutSceneEnded;
			}

			// Recorded here because IntroDialogCutSceneEnded takes no argument and reads this
			// index to resume the right zone.
			mLastFightTileIndex = aTileIndex;

			CombatManager.Instance.PauseBattle(false);

			if (m_CombatIntroCutScene.IsHidingCharacters)
			{
				CombatManager.Instance.SetCharactersVisible(false, false, true);
			}

			// The handler is attached to the boss cutscene controller, and also to a
			// NewCutsceneController on the same object when one is present.
			m_CombatIntroCutScene.m_OnCutsceneEnd += IntroDialogCutSceneEnded;
			return true;
		}

		return false;
	}
	
	void IntroDialogCutSceneEnded()
	{
		// Restores the character visibility the cutscene asks for, returns the cutscene to the
		// pool, then starts the zone's fight.
		CombatManager.Instance.ResumeBattle();
		CombatManager.Instance.SetCharactersVisible(m_CombatIntroCutScene.IsReapearingBoss,
													m_CombatIntroCutScene.IsReapearingKnight, true);
		
		m_CombatIntroCutScene.UnloadSoundBank();
		
		FXManager.Instance.AddToPool(m_CombatIntroCutScene.gameObject, "CombatSpecific");
		OnDialogOver(mLastFightTileIndex);
	}
	
	public bool combatZoneHaveWave(int aTileIndex)
	{
		if(!mMissionData.m_CombatZoneConfigList[aTileIndex].HasWave())
		{
			return false;
		}
		
		return true;
	}

	public bool DoesNextFightHaveInitialSpawn()
	{
		int index = GetNextFightIndex();

		if(index == -1)
		{
			return false;
		}

		return mMissionData.m_CombatZoneConfigList[index].HasInitialSpawn();
	}

	public void ReachedCombatZone(CombatZone aCombatZone, Vector3 aCombatCenter, Limits aCollisionLimits)
	{
		mCurrentCombatZone = aCombatZone;
		
		// Returns the arrow that pointed to this zone to the pool, since the player has now
		// arrived.
		FXManager.Instance.AddToPool(mNextBattleArrow, "CombatGeneric");
		mNextBattleArrow = null;

		int index = CombatManager.Instance.GetCombatZoneIndex(aCombatZone);
		
		EMusic lMusicToPlay = mMissionData.m_CombatZoneConfigList[index].m_MusicToPlay;
		
		// Boss battles use the music variant with an intro.
		if ( mMissionData.BattleType == EBattleType.BOSS )
		{
			GameAudioManager.Instance.Play2DMusicWithIntro(lMusicToPlay.ToString(), 1.0f);
		}
		else
		{
			GameAudioManager.Instance.Play2DMusic(lMusicToPlay.ToString(), 1.0f);
		}

		if(!StartZoneDialog(index))
		{
			OnDialogOver(index);
		}
	}

	void OnDialogOver(int aTileIndex)
	{
		// Zones flagged m_UseBattleCamAnyway get the battle intro and camera even without a fight,
		// but only real fight zones reduce mFightLeft.
		if(DoesZoneHaveFight(aTileIndex) || mMissionData.m_CombatZoneConfigList[aTileIndex].m_UseBattleCamAnyway)
		{
			mIsFightOngoing = true;
			mLastFightTileIndex = aTileIndex;

			BattleIntro newBattleIntro = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatIntro].m_Screen) as BattleIntro;
			newBattleIntro.Play();

			mCurrentCombatZone.StartCamera();
			
			// Pre-placed enemies join the fight first; waves follow if the zone has any, otherwise
			// the fight ends as soon as every enemy is dead.
			if (combatZoneHaveInitialSpawn(aTileIndex))
			{
				for (int i = 0; i < mInitialSpawns.Count; i++)
				{
					mInitialSpawns[i].EnablePhysics();
					mInitialSpawns[i].StartCombat();
				}

				mInitialSpawns.Clear();

				if (combatZoneHaveWave(aTileIndex))
				{
					StartCoroutine(SpawnWaves(mCurrentCombatZone, GetWaveListForTile(aTileIndex)));
				}
				else
				{
					StartCoroutine(ContinueFightWhenAllEnemiesDead());
				}
			}
			else
			{
				StartCoroutine(SpawnWaves(mCurrentCombatZone, GetWaveListForTile(aTileIndex)));
			}
			
			if(DoesZoneHaveFight(aTileIndex))
			{
				mFightLeft--;
			}
		}

		// Raised for every reached zone, whether or not it holds a fight.
		if(ReachNewBattleZone != null)
		{
			ReachNewBattleZone(aTileIndex);
		}
	}

	/// <summary>
	/// Waits 1.5 s and then until no enemy is left before the first wave. Each wave then spawns
	/// fully before its next-wave condition is polled once per frame.
	/// </summary>
	IEnumerator SpawnWaves(CombatZone aCombatZone, List<EnemyWave> aWaveList)
	{
		yield return new WaitForSeconds(1.5f);
		while(CombatEnemyUtil.GetEnemyCount() > 0)
		{
			yield return null;
		}


		int lWaveIndex = 0;
		// In infinite mode every wave index is random, and the index can never pass Count, so the
		// loop keeps picking waves and does not end on its own.
		if(aCombatZone.m_InfiniteSpawnEnemy)
		{
			lWaveIndex = Random.Range(0, aWaveList.Count);
		}

		while(aWaveList != null && lWaveIndex < aWaveList.Count)
		{
			// Pausing holds the coroutine between waves and while it waits for the next-wave
			// condition; it does not interrupt spawning inside a wave.
			while(mPauseEnemySpawning)
			{
				yield return new WaitForEndOfFrame();
			}

			if(aWaveList[lWaveIndex].WaveType == EWaveType.SPAWN_AROUND_PLAYER)
			{
				yield return StartCoroutine(SpawnWaveAroundPlayer(aWaveList[lWaveIndex], lWaveIndex));
			}
			else
			{
				yield return StartCoroutine(SpawnWaveOnSpawnPoints(aWaveList[lWaveIndex], aCombatZone, lWaveIndex));
			}

			bool lCanSpawnNextWave = false;
			ENextWaveCondition lNextWaveCondition = aWaveList[lWaveIndex].NextWaveCondition;
			float lNextWaveDelay = aWaveList[lWaveIndex].NextWaveDelay;
			while(!lCanSpawnNextWave)
			{
				while(mPauseEnemySpawning)
				{
					yield return new WaitForEndOfFrame();
				}

				if(lNextWaveCondition == ENextWaveCondition.KILL_ALL_ENEMIES && CombatEnemyUtil.GetEnemyCount() <= 0)
				{
					lCanSpawnNextWave = true;
				}

				// The delay is checked before it is reduced, so a delay of 0 passes on the first
				// frame and a 2 s delay passes after about 2 s of frames. Frames spent paused do
				// not count.
				if(lNextWaveCondition == ENextWaveCondition.DELAY && lNextWaveDelay <= 0)
				{
					lCanSpawnNextWave = true;
				}

				lNextWaveDelay -= Time.deltaTime;
				
				yield return null;
			}

			if(OnWaveCompleted != null)
			{
				OnWaveCompleted(aWaveList[lWaveIndex].WaveType, lWaveIndex);
			}

			if(aCombatZone.m_InfiniteSpawnEnemy)
			{
				lWaveIndex = Random.Range(0, aWaveList.Count);
			}
			else
			{
				lWaveIndex++;
			}
		}

		StartCoroutine(ContinueFightWhenAllEnemiesDead());
		
		yield break;
	}

	void SpawnChestAndWaitForOpening(System.Action<int> aChestCollectedCallback)
	{
		// The chest is tagged with the last fight tile index, which is how FindChest matches the
		// tile index passed to the collect callback.
		GameObject lChest = FXManager.Instance.PlayFX(EFX.CHEST,
			mCurrentCombatZone.ChestSpawnPoint.transform.position, Vector3.forward).gameObject;
		
		LootChest lLootChest = lChest.GetComponent<LootChest>();
		lLootChest.mTitleIndex = mLastFightTileIndex;		
		lLootChest.OnChestCollected += aChestCollectedCallback;
		
		mChest.Add(lLootChest);
		
		if(OnChestSpawn != null)
		{
			OnChestSpawn();
		}
	}

	public CombatZone GetCurrentCombatZone()
	{
		return mCurrentCombatZone;
	}

	IEnumerator SpawnWaveOnSpawnPoints(EnemyWave aWave, CombatZone aCombatZone, int aWaveIndex)
	{
		// Spawns entries from the end of EnemyInfo backwards. Example: QuantityToSpawn 5 with 3
		// entries spawns entries 2, 1 and 0; QuantityToSpawn 2 with 4 entries spawns entries 1 and
		// 0. NONE entries are skipped with no delay.
		int amountToSpawn = aWave.QuantityToSpawn;
		amountToSpawn = amountToSpawn > aWave.EnemyInfo.Count ? aWave.EnemyInfo.Count : amountToSpawn;

		if(OnWaveSpawnBegin != null)
		{
			OnWaveSpawnBegin(EWaveType.USE_SPAWN_POINTS, aWaveIndex);
		}

		while(amountToSpawn > 0)
		{
			EnemySpawnData lEnemyToSpawn = aWave.EnemyInfo[amountToSpawn-1];
			if (lEnemyToSpawn.Enemy == EEnemy.NONE)
			{
				amountToSpawn--;
				continue;
			}
			
			SpawnEnemy(lEnemyToSpawn, aCombatZone);
			
			amountToSpawn--;

			if(aWave.DelayBetweenSpawn > 0)
			{
				yield return new WaitForSeconds(aWave.DelayBetweenSpawn);
			}
		}

		if(OnWaveSpawnEnd != null)
		{
			OnWaveSpawnEnd(EWaveType.USE_SPAWN_POINTS, aWaveIndex);
		}
	}
	
	void SpawnEnemy(EnemySpawnData aEnemySpawnData, CombatZone aCombatZone)
	{	
		// Uses the requested spawn point unless something on layers 15 or 16 lies within 2 units
		// of it, or the index is out of range. Later tries use the loop count plus one and wrap to
		// 0. Example: requested 3 with 4 points tries 3, 1, 2 and 3, then falls back to point 0
		// and logs an error.
		int lSpawnIndexValue = aEnemySpawnData.SpawnPointToUse;
		int lLoopCount = 0, lMaxAmout = aCombatZone.m_SpawnPoints.Count;
		SpawnPoint lSpawnPoint = null;
		while (lLoopCount < lMaxAmout)
		{
			Collider[] lColliders = null;
			if (lSpawnIndexValue < aCombatZone.m_SpawnPoints.Count)
			{
				SpawnPoint lPoint = aCombatZone.m_SpawnPoints[lSpawnIndexValue];
				lColliders = Physics.OverlapSphere(lPoint.transform.position, 2.0f, (1 << 15) | (1 << 16));
			}
			
			if (lColliders == null || lColliders.Length > 0)
			{
				lSpawnIndexValue = ((lLoopCount + 1) >= aCombatZone.m_SpawnPoints.Count) ? 0 : lLoopCount + 1;
				lLoopCount++;
			}
			else
			{
				lSpawnPoint = aCombatZone.m_SpawnPoints[lSpawnIndexValue];
				break;
			}
		}

		if(lSpawnPoint == null)
		{
			string lEnemyName = aEnemySpawnData != null ? aEnemySpawnData.Enemy.ToString() : "IssueWithEnemyData!";
			Debug.LogError("Invalid spawn point set for " + lEnemyName + " index is " + lSpawnIndexValue
				+ " maximum value is " + (lMaxAmout-1).ToString()
				+ " defaulting to first spawn point!");
			lSpawnPoint = aCombatZone.m_SpawnPoints[0];
		}

		lSpawnPoint.SpawnEnemy(aEnemySpawnData, mEnemyLevel);
	}

	IEnumerator SpawnWaveAroundPlayer(EnemyWave aWave, int aWaveIndex)
	{
		Vector3 lKnightPosition = CombatManager.Instance.GetControlledKnight().transform.position;

		// Places enemies evenly on a circle around the knight at least 3 units wide. Example: 4
		// enemies are 90 degrees apart, and the first one (angle 0) sits at +z. NONE entries skip
		// without advancing the angle.
		int amountToSpawn = aWave.EnemyToSpawnAroundPlayer.Count;
		int indexToSpawn = 0;
		float anglePerSpawn = 2 * Mathf.PI / amountToSpawn;
		float spawnAngle = 0;

		if(OnWaveSpawnBegin != null)
		{
			OnWaveSpawnBegin(EWaveType.SPAWN_AROUND_PLAYER, aWaveIndex);
		}

		while(amountToSpawn > 0)
		{
			if (aWave.SpawnRadius < 3)
			{
				// The minimum radius is written back into the wave data, so the change stays on
				// that wave.
				aWave.SpawnRadius = 3;
			}

			Vector3 lSpawnPos = Vector3.zero;

			lSpawnPos.x = lKnightPosition.x + aWave.SpawnRadius * Mathf.Sin(spawnAngle);
			lSpawnPos.z = lKnightPosition.z + aWave.SpawnRadius * Mathf.Cos(spawnAngle);
			// Height comes from the player spawn point rather than the knight, keeping every enemy
			// on one floor level.
			lSpawnPos.y = CombatManager.Instance.GetPlayerSpawnPoint().y + 0.1f;

			EEnemy lEnemyToSpawn = aWave.EnemyToSpawnAroundPlayer[indexToSpawn];
			if (lEnemyToSpawn == EEnemy.NONE)
			{
				indexToSpawn++;
				amountToSpawn--;
				continue;
			}

			// A spot with something on layer 16 within 1 unit drops that enemy instead of
			// retrying. The angle still advances, so the next enemy tries the next spot.
			if (Physics.OverlapSphere(lSpawnPos, 1, 1 << 16).Length > 0)
			{
				indexToSpawn ++;
				amountToSpawn --;
				spawnAngle += anglePerSpawn;
				continue;
			}

			CreateEnemy(lEnemyToSpawn, lSpawnPos, CombatManager.Instance.GetControlledKnight().transform, false, false, true, true);
			indexToSpawn++;
			amountToSpawn --;
			spawnAngle += anglePerSpawn;
		
			if(aWave.DelayBetweenSpawn > 0)
			{
				yield return new WaitForSeconds(aWave.DelayBetweenSpawn);
			}
		}

		if(OnWaveSpawnEnd != null)
		{
			OnWaveSpawnEnd(EWaveType.USE_SPAWN_POINTS, aWaveIndex);
		}
	}

	bool ValidateSpawnPos(Vector3 aPos)
	{
		// The test sphere is raised by its radius plus 0.1 so that it does not touch the ground
		// under the point. A point passes only if nothing overlaps the sphere and a ray cast down
		// within 10 units hits layer 10.
		float radius = 1.0f;
		Vector3 lPos = aPos;
		lPos.y += (radius + 0.1f);
		
		if (Physics.OverlapSphere( lPos, radius ).Length > 0)
		{
			return false;
		}
		
		if (!Physics.Raycast (lPos, (-Vector3.up), 10, (1 << 10)))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Polls the enemy count once per frame and ends the tile's fight as soon as it reaches zero.
	/// </summary>
	IEnumerator ContinueFightWhenAllEnemiesDead()
	{
		while(CombatEnemyUtil.GetEnemyCount() > 0)
		{
			yield return null;
		}
		
		mIsFightOngoing = false;
		
		FightTileDone();
		
		yield break;
	}

	/// <summary>
	/// Returns the first chest tagged with the given tile index, or null if none matches.
	/// </summary>
	LootChest FindChest(int aIndex)
	{
		for(int i = 0; i < mChest.Count; ++i)
		{
			if(mChest[i].mTitleIndex == aIndex)
			{
				return mChest[i];
			}
		}
		
		return null;
	}
	
	void OnChestCollected(int aIndex)
	{
		LootChest lChest = FindChest(aIndex);
		lChest.OnChestCollected -= OnChestCollected;

		mChest.Remove(lChest);
		
		if(OnChestOpened != null)
		{
			OnChestOpened(aIndex);
		}
	}
	
	/// <summary>
	/// Handler for the final chest: it signals the fight won, then runs the normal collect path,
	/// which removes the chest and raises OnChestOpened.
	/// </summary>
	void OnLastChestCollected(int aIndex)
	{
		LootChest lChest = FindChest(aIndex);
		lChest.OnChestCollected -= OnLastChestCollected;
		CombatManager.Instance.OnFightWon();

		OnChestCollected(aIndex);
	}

	void FightTileDone()
	{
		if(OnFightDone != null)
		{
			OnFightDone();
		}
		
		// The last fight spawns a chest whose collection wins the mission. Any other fight
		// switches to between-battle music, points an arrow to the next zone and pre-places that
		// zone's opening enemies.
		mCurrentCombatZone.StopCamera();

		if(AreAllFightDone())
		{
			SpawnChestAndWaitForOpening(OnLastChestCollected);
		}
		else
		{

			// Play next music
            AudioManager.Instance.StopMusic (0.0f);
			EMusic lMusicToPlay = mMissionData.m_CombatZoneConfigList[mLastFightTileIndex].m_MusicToPlayBetweenBattle;

			GameAudioManager.Instance.Play2DMusic(lMusicToPlay.ToString(), 1.0f);
		SpawnChestAndWaitForOpening(OnChestCollected);
		SpawnNextBattleArrow();
		SpawnNextInitialSpawn();
		}
		
		// The chest sound plays in both branches.
		AudioManager.Instance.PlaySound("Chest_Spawning_SFX", transform);
	}

	public bool IsFightOngoing()
	{
		return mIsFightOngoing;
	}

	public bool AreAllFightDone()
	{
		// Only zones counted in SetMissionData decrement mFightLeft.
		return mFightLeft <= 0;
	}

	void SpawnNextBattleArrow()
	{
		// The arrow follows the knight until ReachedCombatZone returns it to the pool.
		mNextBattleArrow = FXManager.Instance.GetFromPool(FXToRDataMapper.GetValue(EFX.NEXT_BATTLE_ARROW), "CombatGeneric");
		mNextBattleArrow.transform.position = CombatManager.Instance.GetControlledKnight().transform.position;
		mNextBattleArrow.GetComponent<NextArenaArrow>().FollowTarget = CombatManager.Instance.GetControlledKnight().transform;
	}

	public void SpawnNextInitialSpawn(bool aIsBoss = false)
	{
		// Opening enemies are only placed where the zone has a matching initial spawn point.
		// Entries beyond m_InitialSpawnPoints or set to NONE are skipped. Height is forced to 0.
		if (DoesNextFightHaveInitialSpawn())
		{
			int lNextFightIndex = GetNextFightIndex();

			List<EEnemy> lSpawns = GetInitialSpawnForTile(lNextFightIndex);
			CombatZone lCombatZone = CombatManager.Instance.GetCombatZoneAtIndex(lNextFightIndex);

			for(int i = 0; i < lSpawns.Count; ++i)
			{
				if(lSpawns[i] != EEnemy.NONE && i < lCombatZone.m_InitialSpawnPoints.Count)
				{
					Transform lSpawnPoint = lCombatZone.m_InitialSpawnPoints[i];
					Vector3 lSpawnPos = lSpawnPoint.transform.position;
					lSpawnPos.y = 0f;
					// They are created not ready to fight and with physics off, so they stay idle
					// until OnDialogOver starts them.
					EnemyController lEnemyController = CreateEnemy(lSpawns[i], lSpawnPos, null, false, false);
					lEnemyController.DisablePhysics();
					mInitialSpawns.Add(lEnemyController);
				}
			}
			
		}
	}
	
	public EnemyController CreateEnemy(EEnemy aEnemy, Vector3 aSpawnPos, Transform aLookAt = null, bool aIsAllyCreatedByPower = false, bool aIsReadyToFight = true, bool aVortexSpawning = false, bool aSpawnClosestPosInArena = false)
	{
		// Reuses a pooled visual for the enemy; if that object has no EnemyController, it adds the
		// script class named in the enemy's data and runs its pool-exit setup.
		RData lVisual = (EEnemyMap.GetValue(aEnemy).target as EnemyData).VisualReference;
		GameObject lEnemy = FXManager.Instance.GetFromPool(lVisual, "CombatSpecific");
		EnemyController lEnemyController = lEnemy.GetComponent<EnemyController>();
		if (lEnemyController == null)
		{
			lEnemyController = (lEnemy.AddComponent((EEnemyMap.GetValue(aEnemy).target as CharacterData).CharacterScriptClass) as EnemyController);
			lEnemyController.OnExitPool();
		}
		lEnemy.transform.position = aSpawnPos;
		if ( aSpawnClosestPosInArena )
			lEnemy.transform.position = CombatManager.Instance.GetClosestPositionInArenaForObject(lEnemy.GetComponent<Collider>(), aSpawnPos);

		if (aLookAt != null)
		{
			lEnemyController.VisualReference.m_VisualParent.LookAt(aLookAt);
		}
		else
		{
			// Without a look-at target, the enemy faces +x.
			lEnemyController.VisualReference.m_VisualParent.rotation = Quaternion.LookRotation(Vector3.right);
		}
		if (aIsAllyCreatedByPower)
		{
			lEnemyController.m_isCreatedByPower = true;
		}
		lEnemyController.Stats.Level = mEnemyLevel;
		lEnemyController.SetupEnemy(aEnemy, aVortexSpawning);
		// Vortex spawns and enemies created not ready to fight skip StartCombat, so some other
		// caller must start them.
		if (!aVortexSpawning && aIsReadyToFight)
		{
			lEnemyController.StartCombat();
		}

		return lEnemyController;
	}

	public void PauseEnemySpawning()
	{
		mPauseEnemySpawning = true;
	}

	public void ResumeEnemySpawning()
	{
		mPauseEnemySpawning = false;
	}
	
	public int TotalFightCount
	{
		get { return mTotalFight; }
	}
	
	public int FightDoneCount
	{
		// Example: 3 fight zones with 1 not yet started gives 2.
		get { return (mTotalFight-mFightLeft); }
	}
}
