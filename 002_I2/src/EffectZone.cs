/*
 * Base area that applies status effects to characters it touches. A CollisionSampler raises start
 * and end events, and the zone subscribes to them while enabled. On entry, each stored status data
 * becomes a new StatusEffect component on the character, unless the first component of that class
 * already there has the same caster. Each added component is recorded per character. On exit,
 * disable or destroy, the recorded effects are ended for living characters and the records
 * dropped. Subclasses fill the status list through AddStatus and may override entry handling.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectZone : MonoBehaviour
{
	public CollisionSampler m_CollisionSampler;

	/// <summary>
	/// When true, leaving the zone does not end the applied effects; disabling or destroying the
	/// zone still ends them.
	/// </summary>
	private bool m_IsEffectPersistant;
	protected List<StatusEffectData> mStatusEffectList = new List<StatusEffectData>();
	protected Dictionary<CharacterController, List<StatusEffect>> mStatusByGameCharacter = new Dictionary<CharacterController, List<StatusEffect>>();

	public void Init(bool aAreEffectsPersistants = false)
	{
		m_IsEffectPersistant = aAreEffectsPersistants;
	}

	public void AddStatus(StatusEffectData aStatusData)
	{
		// This overwrites the duration on the caller's own data object, so every effect created
		// from it gets -1 whatever was set before.
		aStatusData.m_Duration = -1;
		mStatusEffectList.Add(aStatusData);
	}

	private void OnCollisionStart(GameObject aCollider)
	{
		CharacterController gameCharacterCollided = aCollider.GetComponent<CharacterController>();
		if (gameCharacterCollided != null)
		{
			OnEnterCollider(gameCharacterCollided);
		}
	}

	protected virtual void OnEnterCollider(CharacterController aCharacter)
	{
		for (int i = 0; i < mStatusEffectList.Count; ++i)
		{
			// GetComponent returns only the first component of that class, so the caster
			// comparison is made against that one alone.
			StatusEffect effect = aCharacter.gameObject.GetComponent(mStatusEffectList[i].m_StatusClass) as StatusEffect;
			if (effect != null)
			{
				if (effect.Caster  != mStatusEffectList[i].m_Caster)
				{
					ApplyStatus(aCharacter, i);
				}
			}
			else
			{
				ApplyStatus(aCharacter, i);
			}
		}
	}

	protected virtual void ApplyStatus(CharacterController aCharacter, int aIndex)
	{
		StatusEffect tmpEffectStatus = aCharacter.gameObject.AddComponent(mStatusEffectList[aIndex].m_StatusClass) as StatusEffect;
		tmpEffectStatus.Init(mStatusEffectList[aIndex]);
		if (!mStatusByGameCharacter.ContainsKey(aCharacter))
		{
			mStatusByGameCharacter[aCharacter] = new System.Collections.Generic.List<StatusEffect>();
		}

		mStatusByGameCharacter[aCharacter].Add(tmpEffectStatus);
	}

	private void OnCollisionEnd(GameObject aCollider)
	{
		CharacterController gameCharacterCollided = aCollider.GetComponent<CharacterController>();
		if (gameCharacterCollided != null)
		{
			OnLeaveCollider(gameCharacterCollided);
		}
	}

	protected virtual  void OnLeaveCollider(CharacterController aCharacter)
	{
		if (mStatusByGameCharacter.ContainsKey(aCharacter))
		{
			// Dead characters and persistent zones skip EndEffect, but the character's record is
			// removed in every case.
			if (!aCharacter.IsDead() && !m_IsEffectPersistant)
			{
				List<StatusEffect> statusEffectList = mStatusByGameCharacter[aCharacter];
				for (int i = 0; i < statusEffectList.Count; ++i)
				{
					statusEffectList[i].EndEffect();
				}
			}
			mStatusByGameCharacter[aCharacter].Clear();
			mStatusByGameCharacter[aCharacter] = null;
			mStatusByGameCharacter.Remove(aCharacter);
		}
	}

	public virtual void OnDisable()
	{
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		m_CollisionSampler.OnCollisionEnd -= OnCollisionEnd;
		ClearAllStatuses();
	}

	/// <summary>
	/// Ends the effects on living characters and empties both the status data list and the
	/// per-character records. A zone re-enabled from a pool therefore needs AddStatus again before
	/// it affects anyone.
	/// </summary>
	private void ClearAllStatuses()
	{
		foreach (KeyValuePair<CharacterController, List<StatusEffect>> entry in mStatusByGameCharacter)
		{
			if (!entry.Key.IsDead())
			{
				List<StatusEffect> statusEffectList = mStatusByGameCharacter[entry.Key];
				for (int i = 0; i < statusEffectList.Count; ++i)
				{
					statusEffectList[i].EndEffect();
				}
			}
			mStatusByGameCharacter[entry.Key].Clear();
		}
		mStatusEffectList.Clear();
		mStatusByGameCharacter.Clear();
	}

	public void OnEnable()
	{
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;
		m_CollisionSampler.OnCollisionEnd += OnCollisionEnd;
		transform.Translate(Vector3.zero);
	}

	private void OnDestroy()
	{
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		m_CollisionSampler.OnCollisionEnd -= OnCollisionEnd;
		ClearAllStatuses();
		mStatusEffectList.Clear();
	}
}
