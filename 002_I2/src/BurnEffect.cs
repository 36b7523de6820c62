/*
 * Damage-over-time effect. Init starts the BurnTarget coroutine, which hits the controller once
 * right away and then again every HitFrequency seconds, and attaches a pooled burn FX to the
 * target. EffectDone stops the coroutine and returns the FX to its pool.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class BurnEffect : StatusEffect 
{
	private GameObject  m_BurnFX;
	private BurnStatusData	m_TypedData;

	public override void Init (StatusEffectData aStatusData)
	{
		base.Init (aStatusData);
		m_TypedData = aStatusData as BurnStatusData;

		// The coroutine is started by name so that StopCoroutine("BurnTarget") in EffectDone can
		// stop it.
		StartCoroutine("BurnTarget");
		if (m_TypedData.BurnFX != null)
		{
			m_BurnFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.BurnFX, transform.position, Vector3.zero, 0, m_TypedData.PoolName).gameObject;
		}
		else
		{
			// Falls back to the generic burn FX when the data gives none.
			m_BurnFX = MonoSingleton<FXManager>.Instance.PlayFX(EFX.GENERIC_BURN, transform.position, Vector3.zero, 0, m_TypedData.PoolName).gameObject;
		}
		// Parenting keeps the FX on the target as it moves.
		m_BurnFX.transform.parent = transform;
	}

	IEnumerator BurnTarget()
	{
		while(true)
		{
			// The hit is sent before the wait. With HitFrequency 0.5, hits land at about 0, 0.5
			// and 1.0 seconds.
			HitData hit = new HitData(m_TypedData.DamagePerHit, null, m_TypedData.m_DamageColor);
			hit.IsDirect = false;
			m_Controller.ReceiveHit(hit);
			float time = 0f;
			while(time < m_TypedData.HitFrequency)
			{
				time += Time.deltaTime;
				yield return null;
			}
		}
	}

	protected override void EffectDone ()
	{
		StopCoroutine("BurnTarget");
		if (m_BurnFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_BurnFX, m_TypedData.PoolName);
			m_BurnFX = null;
		}
		base.EffectDone ();
	}
}
