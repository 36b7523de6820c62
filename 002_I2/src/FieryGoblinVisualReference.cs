/*
 * Scene references for melee hit tests, self-destruct material and flame anchor.
 */
using UnityEngine;

public class FieryGoblinVisualReference : EnemyVisualReference
{
	public CollisionSampler CollisionSampler;
	
	public Material 		m_SelfDestructMat;
    public Transform        m_SelfFireOrigin;
}
