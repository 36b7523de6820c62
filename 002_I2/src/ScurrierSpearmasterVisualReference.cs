/*
 * Scene references for the held spear model and the piercing strike hit volume.
 */
using UnityEngine;

public class ScurrierSpearmasterVisualReference : EnemyVisualReference {
    public GameObject m_Spear;
    public CollisionSampler m_PiercingStrikeCollider;
}
