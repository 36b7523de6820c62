/*
 * Attachment points for the whip, anticipation and shield effects, plus the sampler that bounds
 * the whip strike's reach.
 */
using UnityEngine;

public class WhiparellaSOAVisualReference : WhiparellaVisualReference
{
	public Transform m_WhipJoint;
	public Transform m_AnticipationSpawn;
    public Transform m_ShieldOfAbsorbtionFxSpawn;
    public CollisionSampler m_WhipStrikeCollisionSampler;
}
