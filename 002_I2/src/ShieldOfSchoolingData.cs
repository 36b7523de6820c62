/*
 * Holds the shield effect asset and the base damage-reduction value for this power.
 */
using UnityEngine;
using FrimaEngine;

public class ShieldOfSchoolingData : PowerData
{
	public	FrimaEngine.RData	m_ShieldFX;

	public	float				m_DefenseModifier = 0.3f;
}
