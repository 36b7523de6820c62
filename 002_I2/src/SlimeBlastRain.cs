/*
 * Rains slime balls around the caster for the power's Duration. Init stores the caster, damage,
 * mask and radius and starts two coroutines. Rain spawns a ball every m_BallSpawnInterval while
 * the spawning flag is set. RainStopper clears the flag after Duration and returns this emitter to
 * its pool. Each ball is placed at a random zone point, aimed at enemies when the caster is a
 * knight and at knights otherwise. It then gets its trajectory prediction set up and is dropped
 * straight down at m_BallSpeed.
 */
using System; // EventArgs
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;

public class SlimeBlastRain : MonoBehaviour
{
	const float SPAWN_X_SPAN = 20;
	const float SPAWN_Z_SPAN = 10;

	CharacterController m_Caster;
	SlimeBlastData m_Data;
	int m_GooDamage;
	float m_radius;
	/// <summary>
	/// Read by Rain on each loop and cleared only by RainStopper.
	/// </summary>
	bool m_SpawningBalls;
	LayerMaskConstants	m_HitMask;
	GameObject m_ProjectileGO;

	public void Init(CharacterController aCaster, int aDamage, LayerMaskConstants aHitMask, float aRadius)
	{
		m_Data = PowerUtil.GetPowerData(EPower.SLIME_BLAST) as SlimeBlastData;
		m_Caster = aCaster;
		m_GooDamage = aDamage;
		m_radius = aRadius;
		m_SpawningBalls = true;
		m_HitMask = aHitMask;
		StartCoroutine(Rain());
		StartCoroutine(RainStopper());
	}

	IEnumerator	RainStopper()
	{
		yield return new WaitForSeconds(m_Data.Duration);
		m_SpawningBalls = false;
		Kill();
	}

	IEnumerator Rain()
	{
		while (m_SpawningBalls)
		{
			SpawnBall();
			// The flag is checked only after each wait. For example, a 3 s Duration with a 0.5 s
			// interval spawns about six or seven balls, depending on frame timing.
			yield return new WaitForSeconds(m_Data.m_BallSpawnInterval);
		}
	}
	void SpawnBall()
	{
		Vector3 pointAbove;
		if (m_Caster.IsKnight())
			pointAbove = CombatEnemyUtil.GetRandomZoneTarget(m_Caster, m_radius, (int)LayerMaskConstants.ENEMY, 15);
		else
			pointAbove = CombatEnemyUtil.GetRandomZoneTarget(m_Caster, m_radius, (int)LayerMaskConstants.KNIGHT, 15);
		m_ProjectileGO = FXManager.Instance.PlayFX(m_Data.m_SlimeBlast, pointAbove, Vector3.forward, 0.0f, "Power").gameObject;

		if (!m_Caster.IsKnight())
			m_ProjectileGO.GetComponent<TrajectoryPrediction>().enabled = true;
		else
		{
			// For allied balls the component is turned off, flagged as ally, and turned back on,
			// so re-enabling happens with m_IsAlly already set.
			TrajectoryPrediction trajectory = m_ProjectileGO.GetComponent<TrajectoryPrediction>();
			trajectory.enabled = false;
			trajectory.m_IsAlly = true;
			trajectory.enabled = true;
		}

		SlimeBlastBall slimeBlast = m_ProjectileGO.GetComponent<SlimeBlastBall>();

		AudioManager.Instance.PlaySound("SlimeBlast_SpawnBall", m_ProjectileGO.transform);
		
		TrailRenderer[] trails =  slimeBlast.GetComponentsInChildren<TrailRenderer>();
		for(int i = 0; i < trails.Length; i++){
			trails[i].time = -1;
		}
		slimeBlast.Init(m_Caster, m_GooDamage, m_HitMask);
		slimeBlast.Shoot(-Vector3.up, m_Data.m_BallSpeed);
	}
	void Kill()
	{
		// m_ProjectileGO holds only the most recently spawned ball, so only that ball's prediction
		// is turned off here.
		m_ProjectileGO.GetComponent<TrajectoryPrediction>().enabled = false;
		FXManager.Instance.AddToPool(gameObject, "Power");
	}
}
