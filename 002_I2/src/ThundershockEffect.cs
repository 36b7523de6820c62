/*
 * Buffs a knight's weapon with a trail effect, a damage multiplier, flat damage and a hit effect.
 * All of these are added in Init and removed in EffectDone.
 */
using UnityEngine;
using FrimaEngine;

public class ThundershockEffect : StatusEffect
{
	private KnightController 		mKnight  		  	= null;
	private int 					mKnightDamageModifierId				;
	private ThundershockEffectData 	mTypedData		  	= null;

	public override void Init( StatusEffectData aData )
	{
		mTypedData = aData as ThundershockEffectData;
		// The knight comes from the data, not from the object this component is on.
		mKnight = mTypedData.m_Target;

		if (mTypedData.m_FX != null)
		{
			GameObject weaponFX = MonoSingleton<FXManager>.Instance.PlayFX(
				mTypedData.m_FX, Vector3.zero, Vector3.up, 0, "Power").gameObject;
			mKnight.AddWeaponFX(weaponFX);
		}
		else
		{
			GameObject weaponFX = MonoSingleton<FXManager>.Instance.PlayFX(
				EFX.THUNDERSHOCK_WEAPON_TRAIL, Vector3.zero, Vector3.up, 0, "Power").gameObject;
			mKnight.AddWeaponFX(weaponFX);
		}

		mKnight.AddDealtDamageMultiplier(mTypedData.m_WeaponDamageModifier);
		mKnight.AddFlatDamage(mTypedData.m_BaseFlatDamage);
		mKnight.AddWeaponHitPowerFX(FXToRDataMapper.Value[EFX.THUNDERSHOCK_WEAPON_HIT], "Power");

		base.Init(aData);
	}
	
	protected override void EffectDone()
	{
		mKnight.RemoveWeaponFX();
		mKnight.RemoveWeaponHitPowerFX();
		// This subtracts the same values Init added, so the data's fields must not change while
		// the effect runs; with the defaults, +0.5 and +25 are undone by -0.5 and -25.
		mKnight.AddDealtDamageMultiplier(-mTypedData.m_WeaponDamageModifier);
		mKnight.AddFlatDamage(-mTypedData.m_BaseFlatDamage);

		base.EffectDone();
	}
}

public class ThundershockEffectData : StatusEffectData
{
	public KnightController m_Target 				= null;
	public EPowerColor		m_PowerColor			= EPowerColor.NONE;

	public float 			m_WeaponDamageModifier	= 0.5f;
	public int				m_BaseFlatDamage		= 25;
}
