/*
 * Applies the data's move-speed multiplier on Init and passes its negation on EffectDone. There is
 * no check for other instances, so each stacked effect applies its own change.
 */
using UnityEngine;

public class ChangeMoveSpeedEffect : StatusEffect 
{
	private float mSpeedMultiplier;
	
	public override void Init (StatusEffectData aData)
	{
		base.Init (aData);
		ChangeMoveSpeedEffectData temp = aData as ChangeMoveSpeedEffectData;
		mSpeedMultiplier = temp.SpeedMultiplier;
		m_Controller.ChangeMoveSpeed(mSpeedMultiplier);
	}

	protected override void EffectDone ()
	{
		m_Controller.ChangeMoveSpeed(-mSpeedMultiplier);
		base.EffectDone ();
	}	
}
