/*
 * Tuning values read by BonkersBeansPower and Bean: bean count, drop ring radius and height,
 * per-bean delay range, pickup distance, and heal, haste and sound settings.
 */
using UnityEngine;
using FrimaEngine;

public class BonkersBeansData : PowerData
{
	public float m_RegenFrequency = 1.0f;
	public float m_MinStateInDelay;
	public int m_DropQuantity = 5;
	public float m_MinDistance = 5.0f;
	public float m_MaxDistance = 9.0f;
	public float m_YDistance = 10.0f;
	/// <summary>
	/// Caster-to-bean distance at which a bean counts as collected.
	/// </summary>
	public float m_CollectDistance = 2.0f;
	public float m_MaxStateInDelay = 1.5f;
	public float m_RegenRatio = 0.02f;
	public float m_SpeedRatio = 0.25f;
	public float m_EffectDuration = 8.0f;
	public Vector3 m_TrailLocalPosition = new Vector3(0.0f,0.9f,0.25f);
	public Vector3 m_CollectableRotation = new Vector3(270.0f,0,0);
	
	public string m_SFXGroundedLinkage = "BonkersBeans_Grounded_SFX";
	public string m_SFXCollectedLinkage = "BonkersBeans_Collected_SFX";
	public string m_SFXFallingLinkage = "BonkersBeans_Falling_SFX";
	
	public RData m_FX_Collectable;
}
