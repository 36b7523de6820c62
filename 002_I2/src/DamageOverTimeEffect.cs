/*
 * Status effect that hits its host controller repeatedly. Init copies the hit settings and
 * (re)starts a coroutine. That coroutine builds one HitData and passes it to GiveHit at each
 * interval until EffectDone stops it. Subclasses override GiveHit to alter a hit or add to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class DamageOverTimeEffect : StatusEffect
{
	private float mHitFrequency;
	private int m_DamagePerHit;
	private RData m_HitFX;
	private string m_HitFXPoolName;
	private EPowerColor m_DamageColor;
	private string m_SoundOnHit = string.Empty;
	
	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		DamageOverTimeData data = (DamageOverTimeData)aData;
		mHitFrequency = data.HitFrequency;
		m_SoundOnHit = data.SoundOnHit;
		m_DamageColor = data.m_DamageColor;
		m_HitFX = data.m_HitFX;
		m_HitFXPoolName = data.m_PoolName;
		m_DamagePerHit = data.HitDamage;
		// Stopping by name first means a second Init on the same component restarts the loop
		// instead of running two loops side by side.
		StopCoroutine("HitTarget");
		StartCoroutine("HitTarget");
	}
		
	private IEnumerator HitTarget()
	{
		// HitData is built once from the values set in Init. The first hit lands immediately, then
		// one every mHitFrequency seconds; with 0.5, hits land at 0, 0.5, 1.0 seconds and so on.
		HitData dmgData = new HitData(m_DamagePerHit, null, m_DamageColor );
		dmgData.HitStrength = EHitStrength.MIN;
		dmgData.IsDirect = false;
		dmgData.HitSoundName = m_SoundOnHit;
		dmgData.HitFX = m_HitFX;
		dmgData.FxPoolName = m_HitFXPoolName;
		while( true )
		{
			GiveHit(dmgData);
			yield return new WaitForSeconds(mHitFrequency);
		}
	}
	
	protected virtual void GiveHit(HitData aHitData)
	{
		m_Controller.ReceiveHit(aHitData);
	}

	public override void EndEffect()
	{
		base.EndEffect();
	}
	
	protected override void EffectDone()
	{
		StopCoroutine("HitTarget");
		base.EffectDone();
	}
}
