/*
 * Stages a storm around the caster in timed steps. UnleashPower starts a looping sound, an
 * activation FX on the caster, and two coroutines that both wait INTRO_DELAY. SpawnLighting places
 * a ring of m_LightNumber lightning FX, then replays a random one every one to four seconds.
 * SpawnRain plays the rain and starts PullEnemies. After m_PullDuration, SpawnWave knocks up
 * enemies within m_VotexDiameter, waits m_WaveTimer, then damages that same enemy list. The
 * lightning list and enemy list are shared fields filled by earlier steps and read by later ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class SpinDrifterData : PowerData
{
	public RData m_ActivateFX;
	public RData m_LightingFX;
	public RData m_PullTrailFX;
	public RData m_RainFX;
	public RData m_WaveFX;
	public RData m_WaveCrashFX;
    public RData m_ImpactFX;
	public int m_LightNumber = 6;
	/// <summary>
	/// Used both as the radius of the lightning ring and as the search range for knock-up and
	/// damage.
	/// </summary>
	public float m_VotexDiameter = 4f;
	public float m_PullForce;
    public Vector3 m_PullDirection;
	public float m_PullDuration = 2f;
	public float m_WaveTimer = 1f;
	public float m_WaveCrashTimer = 1f;
	public int m_FlatBaseDamage = 100;
	public float m_AttackPowerPercent = 7.5f;
	public float m_KnockUpStrength = 30f;
}

public class SpinDrifterPower : Power
{
	private const float INTRO_DELAY = 2f;
	private const string PULL_ENEMY_ID = "Pull_Enemy";

	private SpinDrifterData mTypedPowerData;
	private GameObject m_ActivateObject;	
	private GameObject m_WaveObject;
	private GameObject m_WaveCrashObject;
	private List<GameObject> m_LightingObjects;
	private List<CharacterController> m_EnemyList;
	/// <summary>
	/// Set true on unleash so the first pass of SpawnLighting builds the whole ring before any
	/// random replay.
	/// </summary>
	private bool m_SpawnAllLighting;

	public SpinDrifterPower()
	{
	}

	public override void Cast()
	{
		mTypedPowerData = PowerUtil.GetPowerData(EPower.SPIN_DRIFTER) as SpinDrifterData;  
		SetPowerData(mTypedPowerData);
		mCaster.CastPower(EPower.SPIN_DRIFTER, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("SpinDrifter_Loop_SFX", 1, 0f, 0f);

		m_SpawnAllLighting = true;

		m_LightingObjects = new List<GameObject>();
		m_EnemyList = new List<CharacterController>();

		// Lives for the power duration plus the particle fade time, and is parented so it moves
		// with the caster.
		m_ActivateObject = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, FXManager.POOL_NAME_POWER, GetDuration()).gameObject;
		m_ActivateObject.transform.SetParent(mCaster.transform);

		StartCoroutine(SpawnRain());
		StartCoroutine(SpawnLighting());
	}

	private IEnumerator SpawnRain()
	{	
		yield return new WaitForSeconds(INTRO_DELAY);

		// The rain starts after the intro, so both durations are shortened by INTRO_DELAY to end
		// with the power.
		MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_RainFX, mCaster.transform.position, Vector3.zero, GetDuration() - INTRO_DELAY + mTypedPowerData.m_WaitingTimeFadeParticules, FXManager.POOL_NAME_POWER, GetDuration() - INTRO_DELAY);

		StartCoroutine(PullEnemies());
	}

	private IEnumerator SpawnLighting()
	{
		yield return new WaitForSeconds(INTRO_DELAY);

		// The first pass builds the ring without yielding; every later pass waits before replaying
		// one bolt.
		while(true)
		{
			if (m_SpawnAllLighting)
			{
				m_SpawnAllLighting = false;
				SpawnAllLighting();
			}
			else
			{
				// The int overload of Random.Range excludes the maximum, so the wait is 1 to 4
				// whole seconds.
				int timeToWait = UnityEngine.Random.Range(1, 5);
				yield return new WaitForSeconds(timeToWait);

				SpawnRandomLighting();
			}
		}
	}

	private void SpawnRandomLighting()
	{
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("SpinDrifter_Lightning_Strike_SFX", 1, 0f, 0f);

		// The index runs from 0 to m_LightNumber - 1, which matches the entries SpawnAllLighting
		// added first.
		int i = UnityEngine.Random.Range(0, mTypedPowerData.m_LightNumber);

		if (m_LightingObjects[i] != null)
		{
			// Turning the object off and on again replays the lightning FX that is already in
			// place.
			m_LightingObjects[i].SetActive(false);
			m_LightingObjects[i].SetActive(true);
		}
	}

	private void SpawnAllLighting()
	{
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("SpinDrifter_Lightning_Strike_SFX", 1, 0f, 0f);
		
		for (int i = 0; i < mTypedPowerData.m_LightNumber; i++)
		{
			GameObject lighting = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_LightingFX, mCaster.transform.position, Vector3.zero, GetDuration() - INTRO_DELAY + mTypedPowerData.m_WaitingTimeFadeParticules, FXManager.POOL_NAME_POWER, GetDuration() - INTRO_DELAY).gameObject;
			// Each bolt is rotated around the caster by an even share of 360 degrees. With the
			// default 6 bolts, the angles are 0, 60, 120, 180, 240 and 300.
			lighting.transform.RotateAround(mCaster.transform.position, mCaster.transform.up, (360f / mTypedPowerData.m_LightNumber) * i);
			// Each bolt is then moved out by m_VotexDiameter along this component's forward vector
			// and parented to the caster.
			lighting.transform.Translate(transform.forward * mTypedPowerData.m_VotexDiameter);
			lighting.transform.SetParent(mCaster.transform);

			m_LightingObjects.Add(lighting);
		}
	}

	private IEnumerator PullEnemies()
	{
		List<CharacterController> currentEnemyList = CombatEnemyUtil.GetEnemyAliveListExcept(null);

		for (int i = 0; i < currentEnemyList.Count; i++)
		{
            // Each enemy gets a trail FX lasting m_PullDuration, parented so it follows that
            // enemy.
            GameObject trail = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_PullTrailFX, currentEnemyList[i].transform.position, Vector3.zero, mTypedPowerData.m_PullDuration, FXManager.POOL_NAME_POWER).gameObject;
			trail.transform.SetParent(currentEnemyList[i].transform);

			// The pull crowd control receives the pull force, the caster's transform and the
			// duration as its arguments.
			currentEnemyList[i].GetCrowdControlled(new CrowdControlledInfo(PULL_ENEMY_ID, typeof(PullEnemyBehavior), ECrowdControlPriority.BLIND, new object[] { mTypedPowerData.m_PullForce, mCaster.transform, mTypedPowerData.m_PullDuration } ));
		}

		// The wave only starts once the full pull duration has passed.
		yield return new WaitForSeconds(mTypedPowerData.m_PullDuration);

		StartCoroutine(SpawnWave());
	}

	private IEnumerator SpawnWave()
	{
        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("SpinDrifter_Wave_SFX", 1, 0f, 0f);

		// The wave spawns 4 units in front of the caster, faces the caster's forward direction,
		// and is parented to the caster.
		m_WaveObject = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_WaveFX, mCaster.transform.position + (mCaster.transform.forward * 4), mCaster.transform.forward, mTypedPowerData.m_WaveTimer, FXManager.POOL_NAME_POWER).gameObject;
		m_WaveObject.transform.SetParent(mCaster.transform);

		// Knock-up also fills m_EnemyList, which DoPowerDamage hits later. Only enemies in range
		// when the wave spawns take damage.
		KnockUpEnemy();

		yield return new WaitForSeconds(mTypedPowerData.m_WaveTimer);

        MonoSingleton<FrimaEngine.AudioManager>.Instance.PlaySound("SpinDrifter_Wave_Crash_SFX", 1, 0f, 0f);

        // The crash is placed at the wave's position and direction as they are after m_WaveTimer
        // seconds.
        m_WaveCrashObject = MonoSingleton<FXManager>.Instance.PlayFX(mTypedPowerData.m_WaveCrashFX, m_WaveObject.transform.position, m_WaveObject.transform.forward, mTypedPowerData.m_WaveCrashTimer, FXManager.POOL_NAME_POWER).gameObject;
		m_WaveCrashObject.transform.SetParent(mCaster.transform);

		DoPowerDamage();
	}

	private void KnockUpEnemy()
	{
		// Replaces the list with the enemies within m_VotexDiameter of the caster.
		m_EnemyList = CombatEnemyUtil.GetEnemiesInRangeExcept(mCaster.transform.position, mTypedPowerData.m_VotexDiameter, null);

		for (int i = 0; i < m_EnemyList.Count && !m_EnemyList[i].IsDead(); i++)
		{
			m_EnemyList[i].KnockBack(Vector3.up, mTypedPowerData.m_KnockUpStrength);
		}
	}

	private void DoPowerDamage()
	{
		// Damage combines the flat base damage and attack percent, scaled by the power color. The
		// HitData gets null where other powers pass the caster.
		HitData hitData = new HitData(PowerUtil.GetDamage(mTypedPowerData.m_FlatBaseDamage, mTypedPowerData.m_AttackPowerPercent, mTypedPowerData.PowerColor), null, mTypedPowerData.PowerColor);

		for (int i = 0; i < m_EnemyList.Count; i++)
		{
			// Skips enemies that died during the wave delay.
			if (!m_EnemyList[i].IsDead())
			{
				m_EnemyList[i].ReceiveHit(hitData);
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		base.ManagePowerDone(a_IsPowerCanceled);
		// Stops the loop sound that UnleashPower started.
		MonoSingleton<FrimaEngine.AudioManager>.Instance.StopSound("SpinDrifter_Loop_SFX", 2f);

		OnPowerDone();
	}
}
