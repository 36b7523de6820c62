/*
 * Adds crit chance and crit damage bonuses to the caster's KnightController rather than to the
 * affected object, and subtracts the same values when the effect ends.
 */
using UnityEngine;

public class CriticalModifierEffect : StatusEffect 
{
	
	private float m_CritModifier;
	private float m_CritDamageModifier;

	public override void Init (StatusEffectData aData)
	{
		base.Init (aData);
		CriticalModifierEffectData temp = aData as CriticalModifierEffectData;
		m_CritModifier = temp.CriticalChanceBonus;
		m_CritDamageModifier = temp.m_CriticalDamageBonus;
		// This overrides the controller set by base.Init, so both Init and EffectDone act on the
		// caster's knight.
		m_Controller = aData.m_Caster.GetComponent<KnightController>();
		(m_Controller as KnightController).AddCritChance(m_CritModifier);
		(m_Controller as KnightController).AddCritDamage(m_CritDamageModifier);
	}
	
	protected override void EffectDone ()
	{
		(m_Controller as KnightController).AddCritChance(-m_CritModifier);
		(m_Controller as KnightController).AddCritDamage(-m_CritDamageModifier);
		base.EffectDone ();
	}
}
