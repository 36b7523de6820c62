/*
 * Sets the controller's invincible and status-effect-immune flags in Init. EffectDone sets both
 * back to false, whatever they were before.
 */
using UnityEngine;

/// <summary>
/// Make the character invincible
/// </summary>
public class InvincibilityEffect : StatusEffect
{
	public InvincibilityEffect() 
	{
	}
	
	public override void Init(StatusEffectData aData)
	{
		base.Init(aData);
		m_Controller.IsInvincible = true;
		m_Controller.IsImmuneToStatusEffect = true;
	}

    protected override void EffectDone()
	{
		m_Controller.IsInvincible = false;
		m_Controller.IsImmuneToStatusEffect = false;
		base.EffectDone();
	}
}
