/*
 * Scene references on the guardian model: the strike sampler, the trail and glow objects, and the
 * mace transform.
 */
using UnityEngine;

public class LavaGuardianVisualReference : EnemyVisualReference
{
    public CollisionSampler m_AttackCollider;
    public GameObject   	m_WeaponTrail;
    public GameObject       m_WeaponGlow;
    
    public Transform        m_MaceTranstorm;
}
