/*
 * Magnet transform and pull force that MagnetEffect hands to crowd control.
 */
using UnityEngine;

public class MagnetEffectData : StatusEffectData 
{
	public Transform m_Magnet;
	public float m_Force;
}
