/*
 * Releases a knocked-up character once it lands. After a 0.1 second delay it checks each frame
 * until the controller is grounded or dead. It then waits 0.25 seconds more and raises
 * BehaviorDone.
 */
using System.Collections;
using UnityEngine;

public class KnockedInAirBehavior : CrowdControledBehaviour
{
    public KnockedInAirBehavior()
    {
    }

    public override void OnEnter(object[] aParams)
    {
        StartCoroutine(WaitTillGroundedAnRelease());
    }

    IEnumerator WaitTillGroundedAnRelease()
    {
        CharacterController controller = GetComponent<CharacterController>();
        yield return new WaitForSeconds(0.1f);

        while (!controller.IsGrounded() && !controller.IsDead())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);
        OnBehaviorDone();
    }

    public override void OnUpdate()
    {
    }

    public override void OnInterrupted()
    {
    }

    public override void Reset()
    {
    }
}
