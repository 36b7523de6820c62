/*
 * Status data for FearEffect; m_FearRadius is the distance of each random flee target.
 */
using UnityEngine;

[System.Serializable]
public class FearEffectData : StatusEffectData
{
	public float m_FearRadius;
}
