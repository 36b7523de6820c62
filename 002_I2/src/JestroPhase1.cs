/*
 * First phase of Jestro. Init pulls Phase1Data and the summon effect references, then registers a
 * fire-throw action and an enemy-summon action, and hooks the idle event through the base.
 * SummonEnemies starts a coroutine that launches one fireball per enemy, spreading them around the
 * spawn point. Each fireball lands and creates a goblin or dynamite scurrier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;


public class JestroPhase1 : JestroPhase
{
	private RData m_SpawnEnemyProjectileFX;

	private RData m_SpawnEnemyImpactFX;

	private JestroPhase1Data mJestroData;

	public override void Init(Jestro aRef)
	{
		this.mJestro = aRef;
		this.mJestroData = (aRef.GetData() as JestroData).Phase1Data;
		this.m_SpawnEnemyProjectileFX = (aRef.GetData() as JestroData).m_SpawnEnemyProjectile;
		this.m_SpawnEnemyImpactFX = (aRef.GetData() as JestroData).m_SpawnEnemyImpact;
		this.mActions.Add(new JestroActionData(JESTRO_STATE.THROW_FIRE, this.mJestroData.FireProjectileCooldown));
		this.mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_ENEMIES, this.mJestroData.SummonEnemyCooldown));
		this.mActions[this.mActions.Count - 1].ConditionsAreOR = false;
		// The summon action gets a cooldown condition naming Jestro's IsEnemyCountLow with the
		// value true.
		this.mActions[this.mActions.Count - 1].AddCooldownCondition(new ActionCondition(this.mJestro, "IsEnemyCountLow", new object[] { true }));
		// base.Init runs last because it subscribes through mJestro, which is assigned above.
		base.Init(aRef);
	}

	public override void SummonEnemies(Vector3 aSpawnPos)
	{
		base.StartCoroutine("SummonEnemiesCoroutine", aSpawnPos);
	}

	private IEnumerator SummonEnemiesCoroutine(Vector3 aSpawnPos)
	{
		// The int overload of Random.Range excludes its max, hence the +1: with defaults 2 and 5
		// this gives 2 to 5 enemies.
		int enemyCount = UnityEngine.Random.Range(this.mJestroData.SummonEnemyMin, this.mJestroData.SummonEnemyMax + 1);
		// A full turn in radians split evenly; for 4 enemies each landing is about 1.57 radians
		// further round than the last.
		float anglePerSpawn = 6.28318548f / (float)enemyCount;
		float angle = 0f;
		EEnemy[] enemyToSpawn = new EEnemy[] { EEnemy.GOBLIN, EEnemy.DYNAMITE_SCURRIER };
		int i = 0;
		while (i < enemyCount)
		{
			GameObject projectileGO = MonoSingleton<FXManager>.Instance.PlayFX(this.m_SpawnEnemyProjectileFX, aSpawnPos, Vector3.up, 0f, "CombatSpecific", -1f, false).gameObject;
			Vector3 landPosition = aSpawnPos;
			// x and z each draw their own radius between 4 and 6, so the ring of landings is
			// irregular rather than circular.
			landPosition.x = aSpawnPos.x + Mathf.Sin(angle) * UnityEngine.Random.Range(4f, 6f);
			landPosition.z = aSpawnPos.z + Mathf.Cos(angle) * UnityEngine.Random.Range(4f, 6f);
			angle += anglePerSpawn;
			// The landing point is moved to the closest position inside the arena for the
			// fireball's collider.
			landPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(projectileGO.GetComponent<Collider>(), landPosition, 0f);
			projectileGO.GetComponent<SummonEnemyFireball>().Init(aSpawnPos, landPosition, UnityEngine.Random.Range(4f, 8f), enemyToSpawn[UnityEngine.Random.Range(0, enemyToSpawn.Length)], this.m_SpawnEnemyImpactFX);
			MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SummonMonster_SFX", base.transform, 1f, 0f, 0f);
			// Launches are staggered by 0.125 s, so 5 enemies take about 0.625 s to send out.
			yield return new WaitForSeconds(0.125f);
			i++;
		}
		yield break;
	}

	private void OnDestroy()
	{
		this.mJestro.EnterIdle -= new Action(OnEnterIdle);
		this.mJestro = null;
	}
}
