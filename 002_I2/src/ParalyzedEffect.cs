/*
 * Stops the controller's animation through "AnimationStopped" crowd control for the data's
 * duration. Only the first ParalyzedEffect on the object applies it, and it is released only when
 * one remains. Reset also resets an existing StopAnimationBehaviour.
 */
using UnityEngine;

/// <summary>
/// Stop the character animation for the duration
/// </summary>
public class ParalyzedEffect : StatusEffect 
{	
	public ParalyzedEffect()
	{

	}
    
	public override void Init(StatusEffectData aData)
	{		
		base.Init(aData);

        // The count includes this component, so 1 means no other ParalyzedEffect is on the object.
        if (GetComponents<ParalyzedEffect>().Length <= 1)
        {
            m_Controller.GetCrowdControlled(new CrowdControlledInfo("AnimationStopped", typeof(StopAnimationBehaviour), ECrowdControlPriority.ANIMATION_STOPPED, aData.m_Duration, null));
        }
	}
	
	protected override void EffectDone()
	{
        ParalyzedEffect[] listOfStopAnimationEffect = GetComponents<ParalyzedEffect>();
        if (listOfStopAnimationEffect != null && listOfStopAnimationEffect.Length <= 1)
        {
            m_Controller.ReleaseCrowdControl("AnimationStopped");
        }
		base.EffectDone();
	}

    public override void Reset()
    {
        base.Reset();
        StopAnimationBehaviour lStopAnimation = m_Controller.GetComponent<StopAnimationBehaviour>();
        if (lStopAnimation != null)
        {
            lStopAnimation.Reset();
        }
    }
}
