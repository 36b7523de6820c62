/*
 * Stuns a character for a time read from aParams[0]. Entering adds a stun icon and fires the Hurt
 * trigger, and each update counts the timer down. When the timer reaches zero, on interruption, or
 * when the component is destroyed, Stop clears the timer, removes the icon and reports the
 * behavior done.
 */
using FrimaEngine;
using UnityEngine;

public class StunBehavior : CrowdControledBehaviour
{
    private CharacterController mCharacter;
    private float m_StunTimer = 0;

    private void OnDestroy()
    {
        Stop();
    }

    public override void OnEnter(object[] aParams)
    {
        // The value must be a boxed float for this unboxing cast to succeed.
        m_StunTimer = (float) aParams[0];

        mCharacter = GetComponent<CharacterController>();
        mCharacter.AddIcon(EFX.STUNNED_FX, "CombatGeneric");
        mCharacter.GetAnimator().SetTrigger("Hurt");
    }

    public override void OnUpdate()
    {
        // A stun of 0 or less ends on the first update.
        if (m_StunTimer > 0f)
        {
            m_StunTimer -= Time.deltaTime;
        }
        else
        {
            Stop();
        }
    }

    public override void OnInterrupted()
    {
        Stop();
    }

    private void Stop()
    {
        m_StunTimer = 0f;
        mCharacter.RemoveIcon(EFX.STUNNED_FX, "CombatGeneric");
        OnBehaviorDone();
    }

    public override void Reset()
    {
    }
}
