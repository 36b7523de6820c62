using UnityEngine;

/// <summary>
/// Cast a shield on the character that creates a dome that acts as a shield and nullifies all collisions with the character.
/// Will remain on until all shield's hit point are not spent or the shield power is not deactivate. (eg. power deactivation, duration done, etc.)
/// </summary>
public class ShieldEffect: StatusEffect 
{
	float mAmountOfHitToShield;
	
	public ShieldEffect()
	{
	}
	
	/// <summary>
	/// Only adds the hit count to the controller. There is no EffectDone override here, so the base
	/// end behaviour applies.
	/// </summary>
	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		
		// Cast the data
		ShieldStatusEffectData lT = aData as ShieldStatusEffectData;
		
		// Get the value
		mAmountOfHitToShield = lT.m_AmountOfHitToShield;
		
		// Set the data		
		m_Controller.AddShieldEffect(mAmountOfHitToShield);
	}
}
