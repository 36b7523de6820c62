/*
 * Multiplies the enemy data's memory bit drop rate by the modifier in Init and divides it back out
 * in EffectDone. Init also plays a pooled FX parented to the enemy for the data's duration,
 * passing the duration minus FADE_DURATION to PlayFX. EffectDone returns that FX to the "Power"
 * pool.
 */
using UnityEngine;

/// <summary>
/// Change the memory bit drop rate of the enemy
/// </summary>
public class LootMemoryBitModifier : StatusEffect
{
	const float FADE_DURATION = 2f;
	EnemyController m_Enemy;

	float m_MemoryBitDropRateModifier;
	LootMemoryBitModifierData m_Data;
	GameObject m_GO;
	
	
	public LootMemoryBitModifier()
	{
		
	}	
	
	public override void Init(StatusEffectData aData)
	{
		m_Data = aData as LootMemoryBitModifierData;
		m_MemoryBitDropRateModifier = m_Data.m_MemoryBitDropRateModifier;
		m_Enemy = GetComponent<EnemyController>();
		m_Enemy.GetEnemyData().m_MemoryBitDropRate *= m_MemoryBitDropRateModifier;	
		m_GO = FXManager.Instance.PlayFX(m_Data.m_FX, m_Enemy.transform.position, Vector3.zero, m_Data.m_Duration, "Power", m_Data.m_Duration - FADE_DURATION).gameObject;
		m_GO.transform.parent = m_Enemy.transform;

		// Unlike the other effects, base.Init runs after the setup above.
		base.Init(aData);
	}
	
	protected override void EffectDone()
	{
		FXManager.Instance.AddToPool(m_GO, "Power");
		m_Enemy.GetEnemyData().m_MemoryBitDropRate /= m_MemoryBitDropRateModifier;
		base.EffectDone();
	}
}
