/*
 * Drives a single fist. Init stores the caster and data and starts an endless per-frame loop that
 * scans the collision sampler for enemies. An enemy found once the hit timer has reached
 * m_HitRateInSec is knocked back along the flattened caster-to-fist direction, shown a hit effect,
 * dealt red-color damage marked as strong, and given a punch sound. The loop runs until the
 * object's coroutines are stopped.
 */
using UnityEngine;
using FrimaEngine;
using System.Collections.Generic;
using System.Collections;

public class CyclonicStrikeFist : CyclonicStrikePower 
{
	public CollisionSampler m_CollisionSampler;
	public RData m_FistExplosion;

	private KnightController m_Caster;
	private CyclonicStrikeData m_PowerData;
	/// <summary>
	/// Accumulates scaled frame time once per frame and is shared across all enemies, so hits are
	/// rate-limited per fist, not per enemy.
	/// </summary>
	private float m_HitTimer;
	/// <summary>
	/// Holds the enemy being checked, so that PowerfulHit acts on it.
	/// </summary>
	private EnemyController m_Enemy;

	public void Init(KnightController a_Caster, CyclonicStrikeData a_PowerData)
	{
		m_Caster = a_Caster;
		m_PowerData = a_PowerData;

		StartCoroutine (CollisionWithEnemies ());
	}

	private IEnumerator CollisionWithEnemies()
	{
		while (true)
		{
			m_HitTimer += Time.deltaTime;

			List<GameObject> collisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);

			// Runs from the end of the list, so when several enemies overlap, the last one reached
			// gets the hit. Because the timer resets, the others must wait for the next window.
			for (int i = collisionList.Count - 1; i >= 0; --i)
			{
				m_Enemy = collisionList[i].GetComponent<EnemyController>();

				if (m_Enemy != null)
				{
					// Flattened so knockback pushes the enemy horizontally away from the caster
					// through the fist.
					Vector3 dir = transform.position - m_Caster.transform.position;
					dir.y = 0;
					dir.Normalize ();

					if (m_HitTimer >= m_PowerData.m_HitRateInSec)
					{
						PowerfulHit (dir);
						m_HitTimer = 0f;
					}
				}
			}

			yield return null;
		}
	}

	private void PowerfulHit(Vector3 a_Dir)
	{
		m_Enemy.KnockBack (a_Dir, m_PowerData.m_KnockbackForce);

		// The hit effect is raised m_FistExplosionHeight above the enemy's position, which is 3
		// units with the default.
		Vector3 ennemyHitPos = new Vector3(0f, m_PowerData.m_FistExplosionHeight, 0f);

		MonoSingleton<FXManager>.Instance.PlayFX (m_PowerData.m_HitFX, 
		                                          m_Enemy.transform.position + ennemyHitPos, 
		                                          Vector3.up, 
		                                          3f, "Power", 1f);

		HitData data = new HitData(PowerUtil.GetDamage(m_PowerData.m_FlatBaseDamage, m_PowerData.m_AttackPowerPercent, EPowerColor.RED),
		                           m_Caster,
		                           EPowerColor.RED);
		data.HitStrength = EHitStrength.STRONG;

		m_Enemy.ReceiveHit (data);

		m_HitTimer = 0f;

		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent ("CyclonicStrike_Punch_SFX", m_Enemy.transform);
	}
}
