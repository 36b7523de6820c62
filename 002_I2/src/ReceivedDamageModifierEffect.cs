/*
 * Status effect that changes the damage its host receives, by a multiplier and by a flat amount,
 * and can show an FX parented to the host. EffectDone removes the same stored values. It returns
 * the FX to its pool directly only when the host is dead.
 */
using UnityEngine;
using FrimaEngine;

public class ReceivedDamageModifierEffect : StatusEffect
{
	private float mDamageReduction;
	private string mPoolName ;
	private int mFlatDamage;
	private RData mFX;
	private GameObject mPlayingFX;

	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		ReceivedDamageModifierEffectData data = (ReceivedDamageModifierEffectData)aData;
		mDamageReduction = data.DamageReduction;
		mFX = data.VulnerabilityFX;
		mPoolName = data.PoolName;
		mFlatDamage = data.mFlatDamage;
		m_Controller.AddReceivedDamageMultiplier(mDamageReduction );
		m_Controller.AddFlatDamageToReceive(mFlatDamage); 
		if( mFX != null )
		{
			mPlayingFX = MonoSingleton<FXManager>.Instance.PlayFX(mFX ,  transform.position , Vector3.zero, mDuration + 10.0f ,mPoolName, mDuration ).gameObject;
			// Parented to the host so the FX follows the character.
			mPlayingFX.transform.parent = transform;
		}
		
	}
	
	protected override void EffectDone()
	{
		 if ( mFX != null && m_Controller.IsDead())
		{
			MonoSingleton<FXManager>.Instance.AddToPool(mPlayingFX, mPoolName );
		}
		m_Controller.AddReceivedDamageMultiplier(-mDamageReduction );
		m_Controller.AddFlatDamageToReceive(-mFlatDamage); 
		base.EffectDone();
	}
}
