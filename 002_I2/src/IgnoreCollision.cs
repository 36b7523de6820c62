/*
 * On Start, makes the colliders under the listed objects ignore physics contact with each other.
 * Each listed object's first collider, and then every collider in its hierarchy, is paired with
 * the root collider and the hierarchy colliders of every listed object, its own included.
 */
using UnityEngine;

public class IgnoreCollision : MonoBehaviour
{
    public GameObject[] m_ColliderGroupsToIgnore;

    private void Start()
    {
        // Group i is also paired with itself, so colliders inside one hierarchy stop colliding
        // with each other too.
        for (int i = 0; i < m_ColliderGroupsToIgnore.Length; ++i)
        {
            Collider colliderA = m_ColliderGroupsToIgnore[i].GetComponent<Collider>();

            if (colliderA)
            {
                for (int j = 0; j < m_ColliderGroupsToIgnore.Length; ++j)
                {
                    Collider colliderB = m_ColliderGroupsToIgnore[j].GetComponent<Collider>();
                    // A collider is never paired with itself, and each pair is reached from both
                    // sides, so the same IgnoreCollision call repeats.
                    if (colliderB && colliderA != colliderB)
                    {
                        Physics.IgnoreCollision(colliderA, colliderB);
                    }

                    Collider[] colliders = m_ColliderGroupsToIgnore[j].GetComponentsInChildren<Collider>();
                    for (int k = 0; k < colliders.Length; ++k)
                    {
                        if (colliders[k] && colliderA != colliders[k])
                        {
                            Physics.IgnoreCollision(colliderA, colliders[k]);
                        }
                    }

                }
            }

            // GetComponentsInChildren includes the root object's own colliders, so this pass
            // covers colliderA again. With no argument it skips colliders on inactive objects.
            Collider[] allColliders = m_ColliderGroupsToIgnore[i].GetComponentsInChildren<Collider>();
            for(int m = 0; m < allColliders.Length; ++m)
            {
                if (allColliders[m])
                {
                    for (int j = 0; j < m_ColliderGroupsToIgnore.Length; ++j)
                    {
                        Collider colliderB = m_ColliderGroupsToIgnore[j].GetComponent<Collider>();
                        if (colliderB && allColliders[m] != colliderB)
                        {
                            Physics.IgnoreCollision(allColliders[m], colliderB);
                        }

                        Collider[] colliders = m_ColliderGroupsToIgnore[j].GetComponentsInChildren<Collider>();
                        for (int k = 0; k < colliders.Length; ++k)
                        {
                            if (colliders[k] && allColliders[m] != colliders[k])
                            {
                                Physics.IgnoreCollision(allColliders[m], colliders[k]);
                            }
                        }

                    }
                }
            }
        }
    }
}
