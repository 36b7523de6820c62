/*
 * Spins the object about its vertical axis at one full turn per second; the other hooks do
 * nothing.
 */
using UnityEngine;

public class BlindBehavior : CrowdControledBehaviour
{
    public BlindBehavior()
    {
    }

    public override void OnEnter(object[] aParams)
    {
        
    }

    public override void OnUpdate()
    {
        transform.Rotate(0, 360 * Time.deltaTime, 0);
    }

    public override void OnInterrupted()
    {
        
    }

    public override void Reset()
    {
        
    }
}
