/*
 * Pushes objects on the m_ToMove layers out of this collider. While enabled, the collider acts as
 * a trigger; it asks CollisionSampler for overlapping objects, nudges each one away and samples
 * again, repeating until none remain. The collider then turns solid and OnSpaceMade fires.
 */
using UnityEngine;

[UnityEngine.RequireComponent(typeof(CollisionSampler))]
public class SpaceMaker : MonoBehaviour 
{
    public LayerMask        m_ToMove;
    
    public event System.Action    OnSpaceMade;

    public bool             m_LockY = true;

    CollisionSampler mCollisionSampler;

    void OnEnable()
    {
        GetComponent<Collider>().isTrigger = true;

        mCollisionSampler = GetComponent<CollisionSampler>();

        mCollisionSampler.SampleCollisions(OnCollisionSampled, (LayerMaskConstants)m_ToMove.value);
    }

    void OnCollisionSampled(System.Collections.Generic.List<GameObject> aObjectToMove)
    {
        if (aObjectToMove.Count == 0)
        {
            GetComponent<Collider>().isTrigger = false;

            if (OnSpaceMade != null)
                OnSpaceMade();
        }
        else
        {
            for (uint lIndex = 0U; lIndex < aObjectToMove.Count; ++lIndex)
            {
                // With m_LockY the push is horizontal; an object at the exact centre gets a zero
                // direction and is not moved.
                Vector3 lDirection = aObjectToMove[(int)lIndex].transform.position - transform.position;
                
                if (m_LockY)
                    lDirection.y = 0.0f;

                // Only objects slower than 10 units per second get another velocity change of 2,
                // which caps how fast repeated pushes add up.
                if (aObjectToMove[(int)lIndex].GetComponent<Rigidbody>().velocity.magnitude < 10.0f)
                    aObjectToMove[(int)lIndex].GetComponent<Rigidbody>().AddForce(lDirection.normalized * 2.0f, ForceMode.VelocityChange);
            }

            mCollisionSampler.SampleCollisions(OnCollisionSampled, (LayerMaskConstants)m_ToMove.value);
        }
    }
}
