/*
 * Scene references on the gladiator model: the hit sampler and the two weapon trail objects.
 */
using UnityEngine;

public class LavaGladiatorVisualReference : EnemyVisualReference
{
    public CollisionSampler m_AttackCollision;
    public GameObject m_WeaponLTrail;
    public GameObject m_WeaponRTrail;
}
