/*
 * Short-lived zone that applies FireTrailDamageOverTimeEffect, built from a hit frequency, damage
 * and duration. It destroys itself once the duration counts below zero. On entry, a character
 * already carrying a FireTrailDamageOverTimeEffect, from any trail, gets no new one, so
 * overlapping trails do not stack their damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireTrail : EffectZone
{
	private float mDuration;

	public void Init(float aHitFrequency, int aDamage, float aDuration)
	{
		mDuration = aDuration;

		DamageOverTimeData tmpDamageData = new DamageOverTimeData();
		tmpDamageData.HitFrequency = aHitFrequency;
		tmpDamageData.m_StatusClass = typeof(FireTrailDamageOverTimeEffect);
		tmpDamageData.HitDamage = aDamage;
		AddStatus(tmpDamageData);
	}

	private void Update()
	{
		DestroySplash();
	}

	/// <summary>
	/// Frame time is subtracted on each Update, and the object is destroyed on the first Update
	/// where mDuration is already negative.
	/// </summary>
	private void DestroySplash()
	{
		if (mDuration < 0)
		{
			Destroy(gameObject);
		}
		else
		{
			mDuration -= Time.deltaTime;
		}
	}

	protected override void OnEnterCollider(CharacterController aCharacter)
	{
		for (int i = 0; i < mStatusEffectList.Count; ++i)
		{
			FireTrailDamageOverTimeEffect effect = aCharacter.gameObject.GetComponent<FireTrailDamageOverTimeEffect>();
			if (effect == null)
			{
				StatusEffect tmpEffectStatus = aCharacter.gameObject.AddComponent(mStatusEffectList[i].m_StatusClass) as StatusEffect;
				tmpEffectStatus.Init(mStatusEffectList[i]);

				if (!mStatusByGameCharacter.ContainsKey(aCharacter))
				{
					mStatusByGameCharacter[aCharacter] = new System.Collections.Generic.List<StatusEffect>();
				}

				mStatusByGameCharacter[aCharacter].Add(tmpEffectStatus);
			}
		}
	}
}
