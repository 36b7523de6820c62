/*
 * Delivers a single bite to the enemies given by Init. It plays the attack sound and a splash
 * effect, then each living enemy takes damage scaled by the power color. An enemy that has no
 * ParalyzedEffect yet also gets one, lasting a duration scaled by that color. Init must run before
 * OnBite.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class CrocTearsAttack : MonoBehaviour, IPoolableObject
{
	private List<EnemyController> mToBite = null;
	private CrocTearsData m_TypedData = null;

	public void Init(List<EnemyController> aToBite, CrocTearsData a_TypedData)
	{
		mToBite = aToBite;
		m_TypedData = a_TypedData;
	}

	public void OnEnterPool()
	{
	}
	
	public void OnExitPool()
	{
	}

	public void OnBite()
	{
		MonoSingleton<GameAudioManager>.Instance.Play3DSound (m_TypedData.m_Attack_SFX_Linkage, transform.position);

		SplashIn ();

		for (int i = 0; i < mToBite.Count; ++i)
		{
			// Dead enemies in the list are skipped entirely, so they get neither damage nor
			// paralysis.
			if (!mToBite[i].IsDead())
			{
				mToBite[i].ReceiveHit(new HitData(PowerUtil.GetDamage(m_TypedData.m_FlatDamage, m_TypedData.m_DamageRatio, m_TypedData.PowerColor), null, m_TypedData.PowerColor));

				ParalyzedEffect[] effects = mToBite[i].GetComponents<ParalyzedEffect>();
				// Paralysis neither stacks nor refreshes: an enemy that already has the effect
				// keeps its current one.
				if (effects.Length == 0)
				{
					ParalyzedEffect paralyzedEffect = mToBite[i].AddStatusEffect<ParalyzedEffect>(false);
					if (paralyzedEffect != null)
					{
						StatusEffectData paralyzedData = new StatusEffectData();
						paralyzedData.m_Duration = PowerUtil.GetDuration(m_TypedData.m_ParalyzeDuration, m_TypedData.PowerColor);
						paralyzedData.m_StatusClass = typeof(ParalyzedEffect);
						paralyzedEffect.Init(paralyzedData);
					}
				}
			}
		}
	}

	public void SplashIn()
	{
		MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_FX_Splash, transform.position, Vector3.forward, 2f, "Power");
	}
}
