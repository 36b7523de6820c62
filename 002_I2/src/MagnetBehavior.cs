/*
 * Pulls the object toward a target Transform by setting its Rigidbody velocity every update, at
 * speed m_MagnetForce. It stops once the object is within 0.1 units. When BehaviorDone fires, the
 * velocity is zeroed.
 */
using UnityEngine;

public class MagnetBehavior : CrowdControledBehaviour
{
    private Transform m_Magnet;
    private float m_MagnetForce;
    
    public MagnetBehavior()
    {
    }

    public override void OnEnter(object[] aParams)
    {
        m_Magnet = aParams[0] as Transform;
        m_MagnetForce = (float) aParams[1];
        BehaviorDone += OnDone;
    }

    public override void OnUpdate()
    {
        Vector3 dirToMagnet = m_Magnet.position - transform.position;
        Vector3 newVelocity;

        // Inside 0.1 units the velocity is zeroed instead of normalizing a near-zero vector.
        if (dirToMagnet.magnitude > 0.1f)
        {
            newVelocity = dirToMagnet.normalized * m_MagnetForce;
        }
        else
        {
            newVelocity = Vector3.zero;
        }

        GetComponent<Rigidbody>().velocity = newVelocity;
    }

    public override void OnInterrupted()
    {
    }

    void OnDone()
    {
        BehaviorDone -= OnDone;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    public override void Reset()
    {
    }
}
