/*
 * Chains a projectile from the caster through randomly picked enemies, never the same one twice.
 * For each target, the coroutine flies the projectile to it, hits it and knocks it back, then
 * plays an impact effect staged by how much of the chain is done before picking the next target.
 * The chain stops when no untargeted enemy is left or the counter runs out; the projectile then
 * returns to the pool and OnPowerDone runs. m_AlreadyTargetted is reset in UnleashPower and filled
 * only by the coroutine.
 */
using FrimaEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwiftStingPower : Power
{
	private const float TIME_EXPLOSION = 7f;

	private SwiftStingData m_TypedPowerData;
	private GameObject m_FoxHeadProjectile;
	private List<CharacterController> m_AlreadyTargetted;
	private CharacterController m_NextTarget;

	public override void Cast()
	{
		m_TypedPowerData = PowerUtil.GetPowerData(EPower.SWIFT_STING) as SwiftStingData;
		SetPowerData(m_TypedPowerData);
		mCaster.CastPower(EPower.SWIFT_STING, UnleashPower);
	}

	public override void UnleashPower()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Activate, mCaster.transform.position + Vector3.up, Vector3.zero, m_TypedPowerData.Duration, "Power", -1f, false);
		m_FoxHeadProjectile = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Icon, mCaster.transform.position, Vector3.zero, 0, "Power").gameObject;
		m_AlreadyTargetted = new List<CharacterController>();
		StartCoroutine(SearchEnnemies());
	}

	private IEnumerator SearchEnnemies()
	{
		// enemyCount is clamped to the chain cap and is only used as the denominator for the
		// explosion stages.
		int countLeft = m_TypedPowerData.m_NbEnnemiesMax;
		int enemyCount = CombatEnemyUtil.GetEnemyCount();

		if (enemyCount > countLeft)
		{
			enemyCount = countLeft;
		}

		// The loop stops when one remains, so with m_NbEnnemiesMax at 10 it runs for countLeft 10
		// down to 2, which is at most nine hits.
		while (countLeft > 1)
		{
			m_NextTarget = CombatEnemyUtil.GetRandomEnemyExcept(m_AlreadyTargetted);

			if (m_NextTarget == null)
			{
				countLeft = 0;
			}
			else
			{
				m_FoxHeadProjectile.gameObject.transform.LookAt(m_NextTarget.transform.position);
				// Moves one step per frame toward a point one unit above the target until within 3
				// units of it.
				while (Vector3.Distance(m_NextTarget.transform.position, m_FoxHeadProjectile.transform.position) > 3)
				{
					m_FoxHeadProjectile.transform.position = Vector3.MoveTowards(m_FoxHeadProjectile.transform.position,
																					m_NextTarget.transform.position + Vector3.up,
																					m_TypedPowerData.m_FoxSpeed * Time.deltaTime);

					yield return null;
				}

				// targetIndex counts the hits already made, so the percent grows with each bounce:
				// with the defaults it is 0.25 for the first target, 0.35 for the second and 0.45
				// for the third.
				int targetIndex = m_TypedPowerData.m_NbEnnemiesMax - countLeft;
				int damage = GetDamage(m_TypedPowerData.m_FlatBaseDamage, m_TypedPowerData.m_InitialAttackPowerPrecent + (targetIndex * m_TypedPowerData.m_BounceAttackPowerPercent));
				HitData hit = new HitData(damage, mCaster, m_TypedPowerData.PowerColor);
				
				m_NextTarget.ReceiveHit(hit);

				// Knockback points from this power's own object to the target, not from the
				// projectile.
				Vector3 knockbackDir = m_NextTarget.transform.position - gameObject.transform.position;
				m_NextTarget.KnockBack(knockbackDir.normalized, GetEffect(m_TypedPowerData.m_KnockbackForce));
				m_AlreadyTargetted.Add(m_NextTarget);

				var explosion = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_FX_Impact, m_NextTarget.transform.position, Vector3.zero, TIME_EXPLOSION, "Power", -1f, false).gameObject;
				explosion.GetComponent<SwiftStingExplosion>().Init(enemyCount, m_AlreadyTargetted.Count);

				MonoSingleton<GameAudioManager>.Instance.Play3DSound("Bounce", m_NextTarget.transform.position);

				// Parenting the impact to the target's hit anchor makes it follow the enemy for
				// its 7 seconds.
				explosion.transform.parent = m_NextTarget.VisualReference.HitFXParent;

				countLeft--;
				
				yield return null;
			}
			
			yield return null;
		}

		MonoSingleton<FXManager>.Instance.AddToPool(m_FoxHeadProjectile, "Power");
		OnPowerDone();
	}
}
