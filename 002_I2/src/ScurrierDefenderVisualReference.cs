/*
 * Model anchors for the spear, its damage sampler and the fire effect.
 */
using UnityEngine;

public class ScurrierDefenderVisualReference : EnemyVisualReference
{
    #region Public Variables
    public Transform m_Spear;
    public CollisionSampler m_PiercingStrikeCollider;
    public Transform m_FlameBase;
    #endregion
}
