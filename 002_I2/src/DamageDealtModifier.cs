/*
 * Status effect that raises the damage its host deals, by a multiplier and by a flat amount, and
 * can attach a pooled FX to the host. Init adds both values to the controller, and EffectDone
 * subtracts the same stored values, so the two must stay symmetric.
 */
using UnityEngine;
using FrimaEngine;

public class DamageDealtModifier : StatusEffect
{
	private float mDmgModifier;
	private int mFlatDamage;
	private RData m_Fx;
	private GameObject m_PlayingFX;
	private string m_pool;

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		DamageDealtModifierEffectData data = (DamageDealtModifierEffectData )aData;
		mDmgModifier = data.DamageMultiplier;
		mFlatDamage = data.m_FlatDamage;
		m_Fx = data.m_FX;
		if( m_Fx != null )
		{
			m_pool = data.m_pool;
			// The FX is played with zero duration and reparented to the host at local origin so it
			// follows the character. EffectDone returns it to m_pool.
			m_PlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Fx, 0f, m_pool).gameObject;
			m_PlayingFX.transform.parent = GetComponent<CharacterController>().transform;
			m_PlayingFX.transform.localPosition = Vector3.zero;
		}
		m_Controller.AddDealtDamageMultiplier(mDmgModifier);
		m_Controller.AddFlatDamage(mFlatDamage);
	}
		
	protected override void EffectDone()
	{
		if (m_PlayingFX != null)
		{
			MonoSingleton<FXManager>.Instance.AddToPool(m_PlayingFX, m_pool );
		}
		m_Controller.AddDealtDamageMultiplier(- mDmgModifier);
		m_Controller.AddFlatDamage(- mFlatDamage);
		
		base.EffectDone();
	}
}
