/*
 * Final phase of Jestro, combining phase one's fire throw and enemy summons with clone summons and
 * a fire nova. Init registers four actions whose cooldowns come from this class's own fields,
 * while summon counts come from Phase3Data. Summon fireballs are tracked in m_SpawningEnemies.
 * OnDestroy returns any that are still active to the pool before unhooking the idle event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FrimaEngine;


public class JestroPhase3 : JestroPhase
{
	private JestroPhase3Data mJestroData;

	private List<GameObject> m_SpawningEnemies;

	public RData m_SpawnEnemyProjectileFX;

	public RData m_SpawnEnemyImpactFX;

	/// <summary>
	/// These field values, not the matching Phase3Data fields, set the action cooldowns in Init.
	/// </summary>
	private float mFireProjectileCooldown = 2f;

	private float mSummonEnemiesCooldown = 15f;

	private float mCloneCooldown = 20f;

	private float mFireNovaCooldown = 5f;

	public override void Init(Jestro aRef)
	{
		this.mJestro = aRef;
		this.mJestroData = (aRef.GetData() as JestroData).Phase3Data;
		this.m_SpawnEnemyProjectileFX = (aRef.GetData() as JestroData).m_SpawnEnemyProjectile;
		this.m_SpawnEnemyImpactFX = (aRef.GetData() as JestroData).m_SpawnEnemyImpact;
		this.mActions.Add(new JestroActionData(JESTRO_STATE.THROW_FIRE, this.mFireProjectileCooldown));
		this.mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_ENEMIES, this.mSummonEnemiesCooldown));
		this.mActions[this.mActions.Count - 1].ConditionsAreOR = false;
		// Both the summon and clone actions get a cooldown condition on Jestro's IsEnemyCountLow
		// with the value true.
		this.mActions[this.mActions.Count - 1].AddCooldownCondition(new ActionCondition(this.mJestro, "IsEnemyCountLow", new object[] { true }));
		this.mActions.Add(new JestroActionData(JESTRO_STATE.SUMMON_CLONES, this.mCloneCooldown));
		this.mActions[this.mActions.Count - 1].ConditionsAreOR = false;
		this.mActions[this.mActions.Count - 1].AddCooldownCondition(new ActionCondition(this.mJestro, "IsEnemyCountLow", new object[] { true }));
		this.mActions.Add(new JestroActionData(JESTRO_STATE.FIRE_NOVA, this.mFireNovaCooldown));
		this.mActions[this.mActions.Count - 1].ConditionsAreOR = false;
		// The nova gets two do-action conditions: the clone list's Count with 0, and Jestro's
		// CanCastFireNova with true. Its cooldown condition also names CanCastFireNova. The clone
		// list object is captured here at Init.
		this.mActions[this.mActions.Count - 1].AddDoActionCondition(new ActionCondition(this.mJestro.GetCloneList(), "Count", new object[] { 0 }));
		this.mActions[this.mActions.Count - 1].AddDoActionCondition(new ActionCondition(this.mJestro, "CanCastFireNova", new object[] { true }));
		this.mActions[this.mActions.Count - 1].AddCooldownCondition(new ActionCondition(this.mJestro, "CanCastFireNova", new object[] { true }));
		// The coroutine adds to this list, so it must exist before any summon.
		m_SpawningEnemies = new List<GameObject>();
		base.Init(aRef);
	}

	public override void SummonEnemies(Vector3 aSpawnPos)
	{
		base.StartCoroutine("SummonEnemiesCoroutine", aSpawnPos);
	}

	private IEnumerator SummonEnemiesCoroutine(Vector3 aSpawnPos)
	{
		// The +1 makes the max inclusive, because the int overload of Random.Range excludes its
		// max; defaults 2 and 4 give 2 to 4 enemies.
		int enemyCount = UnityEngine.Random.Range(this.mJestroData.SummonEnemyMin, this.mJestroData.SummonEnemyMax + 1);
		float anglePerSpawn = 6.28318548f / (float)enemyCount;
		float angle = 0f;
		// Adds SPIDER_GOBLIN to phase one's two types; each of the three is picked with equal
		// chance per fireball.
		EEnemy[] enemyToSpawn = new EEnemy[] { EEnemy.GOBLIN, EEnemy.DYNAMITE_SCURRIER, EEnemy.SPIDER_GOBLIN };
		int i = 0;
		while (i < enemyCount)
		{
			GameObject spawningEnemy = MonoSingleton<FXManager>.Instance.PlayFX(this.m_SpawnEnemyProjectileFX, aSpawnPos, Vector3.up, 0f, "CombatSpecific", -1f, false).gameObject;
			// Entries are never removed here, so the list grows with each summon until OnDestroy
			// clears it.
			this.m_SpawningEnemies.Add(spawningEnemy);
			Vector3 landPosition = aSpawnPos;
			// Each axis draws its own radius between 4 and 6, scattering landings around an uneven
			// ring.
			landPosition.x = aSpawnPos.x + Mathf.Sin(angle) * UnityEngine.Random.Range(4f, 6f);
			landPosition.z = aSpawnPos.z + Mathf.Cos(angle) * UnityEngine.Random.Range(4f, 6f);
			angle += anglePerSpawn;
			landPosition = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(spawningEnemy.GetComponent<Collider>(), landPosition, 0f);
			spawningEnemy.GetComponent<SummonEnemyFireball>().Init(aSpawnPos, landPosition, UnityEngine.Random.Range(4f, 8f), enemyToSpawn[UnityEngine.Random.Range(0, enemyToSpawn.Length)], this.m_SpawnEnemyImpactFX);
			MonoSingleton<AudioManager>.Instance.PlaySound("Jestro_SummonMonster_SFX", base.transform, 1f, 0f, 0f);
			yield return new WaitForSeconds(0.125f);
			i++;
		}
	}

	private void OnDestroy()
	{
		for (int i = 0; i < this.m_SpawningEnemies.Count; i++)
		{
			// The null and active checks skip fireballs that were destroyed or have already pooled
			// themselves after landing.
			if (this.m_SpawningEnemies[i] != null && this.m_SpawningEnemies[i].gameObject.activeInHierarchy)
			{
				MonoSingleton<FXManager>.Instance.AddToPool(this.m_SpawningEnemies[i], "CombatSpecific");
			}
		}
		this.m_SpawningEnemies.Clear();
		this.mJestro.EnterIdle -= new Action(OnEnterIdle);
		this.mJestro = null;
	}
}
