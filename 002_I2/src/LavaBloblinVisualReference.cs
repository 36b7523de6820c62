/*
 * Holds the transform that the bloblin's own flame FX is attached to after spawning.
 */
using UnityEngine;

public class LavaBloblinVisualReference : EnemyVisualReference 
{

    public Transform m_SelfFlameTransform;
}
