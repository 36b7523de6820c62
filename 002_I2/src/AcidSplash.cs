/*
 * Acid splash zone built from spider guard data. Like the puddle, it gives a damage-over-time
 * status and returns to its pool group when the fight ends. It also counts its duration down each
 * frame and destroys itself once that drops below zero. Its entry rule is stricter than the base
 * zone: a character already carrying any DamageOverTimeEffect, from any source, gets nothing new.
 */
using UnityEngine;
using FrimaEngine;

public class AcidSplash : EffectZone
{
	private string mPoolGroupName;
	private float mDuration;

	public void Init(SpiderGuardData aData, int aDamage, float aDuration, string aPoolGroupName)
	{
		mDuration = aDuration;
		mPoolGroupName = aPoolGroupName;
		DamageOverTimeData tmpData = new DamageOverTimeData();
		tmpData.HitFrequency = aData.AcidPuddleHitFrequency;
		tmpData.m_StatusClass = typeof(DamageOverTimeEffect);
		tmpData.SoundOnHit = "SpiderGoblin_Puddle_Damage_SFX";
		tmpData.HitDamage = aDamage;
		AddStatus(tmpData);
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
	}

	private void Update()
	{
		DestroySplash();
	}

	/// <summary>
	/// Frame time is subtracted on each Update, and the object is destroyed on the first Update
	/// where mDuration is already negative. A duration of 0 therefore survives one Update and is
	/// destroyed on the next.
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
		// The check looks for DamageOverTimeEffect itself, not the entry's status class. Once the
		// first entry adds one, the component is found for the rest of the loop, so later entries
		// add nothing for this character.
		for (int i = 0; i < mStatusEffectList.Count; ++i)
		{
			DamageOverTimeEffect effect = aCharacter.gameObject.GetComponent<DamageOverTimeEffect>();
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

	public override void OnDisable()
	{
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		base.OnDisable();
	}

	private void OnFightDone()
	{
		MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		MonoSingleton<FXManager>.Instance.AddToPool( gameObject, mPoolGroupName);
	}
}
