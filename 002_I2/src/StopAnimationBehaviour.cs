/*
 * Crowd-control state that freezes a character by setting its animator speed to 0 for a given
 * duration, optionally showing an icon effect. When the timer runs out, it restores speed 1,
 * removes the icon and reports done. Interruption restores speed 1 and removes the icon without
 * reporting done. Reset restarts the countdown.
 */
using UnityEngine;
using FrimaTools;
using FrimaEngine;

public class StopAnimationBehaviour : CrowdControledBehaviour
{
    private CharacterController m_Character;
    private float m_PetrifiedTimer;
    private float m_Duration;
    private EFX m_IconFx;

    public override void OnEnter(object[] aParams)
    {
        // aParams[0] must be a boxed float, because the unboxing cast needs the exact type.
        // aParams[1] is either null or a boxed int effect id that is cast to EFX.
        m_Duration = (float)aParams[0];
        if(aParams[1] != null)
        {
            m_IconFx = (EFX)(int)aParams[1];
        }
        else
        {
            m_IconFx = EFX.NONE;
        }
        m_PetrifiedTimer = m_Duration;
        m_Character = GetComponent<CharacterController>();
        m_Character.GetAnimator().speed = 0f;
        if(m_IconFx != EFX.NONE)
        {
            m_Character.AddIcon(m_IconFx, "CombatGeneric");
        }
    }

    public override void OnUpdate()
    {
        // A timer of exactly -1 skips the update entirely, which leaves the animator frozen.
        if(m_PetrifiedTimer == -1)
        {
            return;
        }
		
        // Example: with a 2 s duration, the timer counts down over the frames, and on the first
        // update that finds it at 0 or below, the animator is restored and the behavior ends.
        if (m_PetrifiedTimer > 0f)
        {
            m_PetrifiedTimer -= Time.deltaTime; 
        }
        else
        {
            //END
            if(m_IconFx != EFX.NONE)
            {
                m_Character.RemoveIcon(m_IconFx, "CombatGeneric");
            }
            m_Character.GetAnimator().speed = 1f;
			OnBehaviorDone();
		}
    }

    public override void OnInterrupted()
    {
        if(m_IconFx != EFX.NONE)
        {
            m_Character.RemoveIcon(m_IconFx, "CombatGeneric");
        }
        m_Character.GetAnimator().speed = 1f;
    }

    /// <summary>
    /// Only the countdown is restarted; the animator speed and the icon are left as they are.
    /// </summary>
    public override void Reset()
    {
        m_PetrifiedTimer = m_Duration;
    }

}
