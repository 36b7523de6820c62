/*
 * Blind status effect that raises the controller's miss chance by the data's amount while it
 * lasts. Stacked blinds each add their own share of miss chance, but only the first one adds the
 * icon and the crowd-control entry.
 */
using UnityEngine;
using FrimaEngine;

public class BlindEffect : StatusEffect 
{
	private float mMissChance = 0;

	public override void Init (StatusEffectData aBlindData)
	{
				BlindEffectData blindData = aBlindData as BlindEffectData;
				mMissChance = blindData.mMissChance;		
				base.Init (aBlindData);
				// The count includes this component, so the icon and crowd control are applied
				// only when no other BlindEffect exists on the object.
				if (GetComponents<BlindEffect>().Length <= 1)
				{
					m_Controller.AddIcon(EFX.BLIND_ICON, "CombatGeneric");
					m_Controller.GetCrowdControlled(new CrowdControlledInfo("Blind", typeof(BlindBehavior), ECrowdControlPriority.BLIND));
				}
				m_Controller.AddChanceToMiss(mMissChance);
		}

	protected override void EffectDone ()
	{
		m_Controller.AddChanceToMiss(-mMissChance);
		// This component is still counted here, so a count of 1 means it is the last blind and may
		// remove the shared icon and crowd control.
		if (GetComponents<BlindEffect>().Length <= 1)
		{
			m_Controller.RemoveIcon(EFX.BLIND_ICON, "CombatGeneric");
			m_Controller.ReleaseCrowdControl("Blind");
		}
		
		base.EffectDone ();
	}
}
