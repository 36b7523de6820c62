using UnityEngine;

/// <summary>
/// Attract the targetted character toward the MagnetPosition, and force the character to advance the force amount toward the magnet linearly.
/// </summary>
public class MagnetEffect : StatusEffect 
{
	Transform m_MagnetPosition;
	float m_Force;
	
	public MagnetEffect()
	{

	}
	
	public override void Init(StatusEffectData aData)
	{  
		base.Init(aData);		
		MagnetEffectData lTypedData = aData as MagnetEffectData;
		m_MagnetPosition = lTypedData.m_Magnet;
		m_Force = lTypedData.m_Force;

        // The count includes this component, so only a lone magnet applies the crowd control and
        // freezes the animator.
        if(GetComponents<MagnetEffect>().Length <= 1)
        {
            m_Controller.GetCrowdControlled(new CrowdControlledInfo("Magnet", typeof(MagnetBehavior), ECrowdControlPriority.MAGNETIZED, m_MagnetPosition, m_Force));
            m_Controller.GetAnimator().speed = 0;//Need to do that in case magnet was casted to stop enemy from attacking.
        }
	}		
		
	protected override void EffectDone()
	{
        // Only the last remaining magnet releases control and restores animator speed, so
        // overlapping magnets keep the character held.
        if (GetComponents<MagnetEffect>().Length <= 1)
        {
            m_Controller.ReleaseCrowdControl("Magnet");
            m_Controller.GetAnimator().speed = 1;
        }
		base.EffectDone();
	}
}
