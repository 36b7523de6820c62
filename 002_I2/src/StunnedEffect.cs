/*
 * Stuns a character. The icon and the stun crowd control are added only by a stun that is alone on
 * the object at Init. They are removed only by a stun that ends while it is the only one still
 * counted on the object.
 */
using UnityEngine;

public class StunnedEffect : StatusEffect
{
	public override void Init( StatusEffectData aData )
	{
		base.Init(aData);

		StunnedEffect[] stunEffect = GetComponents<StunnedEffect>();
		// no stun icon for multiple stuns
		if( stunEffect.Length <= 1 )
		{
			m_Controller.AddIcon(EFX.STUNNED_FX,"CombatGeneric");
			m_Controller.GetCrowdControlled( new CrowdControlledInfo("Stun", typeof(StunBehavior), ECrowdControlPriority.STUNNED, new object[]{aData.m_Duration}) );
		}
	}

	protected override void EffectDone()
	{
		StunnedEffect[] stunEffect = GetComponents<StunnedEffect>();
		// no stun icon for multiple stuns
		if( stunEffect.Length <= 1 )
		{
			m_Controller.RemoveIcon(EFX.STUNNED_FX,"CombatGeneric");
			m_Controller.ReleaseCrowdControl("Stun");
		}
		base.EffectDone();
	}
}
