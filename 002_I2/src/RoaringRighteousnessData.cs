/*
 * Base radius, force and stun length for Roaring Righteousness, each scaled through GetEffect when
 * used.
 */
using FrimaEngine;
using UnityEngine;

public class RoaringRighteousnessData : PowerData
{
	public float m_KnockbackRadius = 6f;

	public float m_KnockbackForce = 10f;

	public float m_StunDuration = 5f;
}
