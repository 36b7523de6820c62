/*
 * Settings for ShrinkEffect. A zero speed or defense multiplier leaves that stat unchanged, and
 * m_IsKnight chooses between scaling the target's transform and its visual parent.
 */
using UnityEngine;
using FrimaEngine;

public class ShrinkEffectData : StatusEffectData
{
    public float m_SpeedMultiplier;
    public float m_DefenseMultiplier;
    public float m_Delay;
	public float m_FXFadeTime = 1f;

    public string m_PoolName;
	
	public bool m_IsKnight = true;
	
	public Vector3 m_ScaleMultiplier;
	public Vector3 m_ScaleSpeed;

    public RData m_GrowFx;
	[HideInInspector]
	public string m_SoundToPlay;
	
	public CharacterController m_Target;
}
