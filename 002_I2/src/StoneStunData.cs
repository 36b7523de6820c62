/*
 * Tunable values for the stone stun power: FX and material references, knockback force and
 * petrification duration.
 */
using UnityEngine;
using FrimaEngine;

/// <summary>
/// Stone stun data.
/// </summary>
public class StoneStunData : PowerData 
{
	public RData FX_StoneStun_Activate;
	public RData FX_StoneStun_LargeExplode;
	public RData FX_StoneStun_Orb;
	public RData FX_StoneStun_OrbImpact;
	public RData FX_StoneStun_SmallExplode;
	public RData Petrified_Material;
    public float m_KnockbackForce = 0.25f;
    public float m_PetrifiedDuration = 15f;
}
