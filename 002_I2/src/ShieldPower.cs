/*
 * Shows a power's texture on the knight's shield until that power's duration ends. Init, which
 * takes no StatusEffectData, sets the texture and subscribes to PowerDurationDone. The handler
 * ignores other powers and calls EffectDone for the matching one. EffectDone unsubscribes, then
 * restores the default texture.
 */
using UnityEngine;

public class ShieldPower : StatusEffect
{
	private KnightVisualController mVisualController;
	private EPower mPower;

    public ShieldPower()
    {
    }
	
	public void Init(EPower aPowerToShow, KnightVisualController aVisualController)
	{
		mVisualController = aVisualController;
		mPower = aPowerToShow;
		
		// Change material of knight
		Texture2D lShieldTexture = PowerUtil.GetPowerShieldTexture(aPowerToShow);
		aVisualController.ChangeShieldTexture(lShieldTexture);
		
		// Set duration checks
		FrimaEngine.MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone; 
	}
	
	void OnPowerDurationDone(EPower aPower)
	{
		if(aPower == mPower)
		{
			EffectDone();
		}
	}
	
	protected override void EffectDone()
	{
		FrimaEngine.MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone; 
		mVisualController.ChangeShieldTextureBackToDefault();
		base.EffectDone();
	}
}
