/*
 * Global speed change settings: multiplier, plus an optional FX with its pool, local position and
 * euler rotation.
 */
using FrimaEngine;
using UnityEngine;

public class ChangeGlobalSpeedEffectData : StatusEffectData
{
	public float	m_SpeedMultiplier;
	public string	m_PoolName;
	public RData	m_SlowFX;
	public Vector3	m_SlowFXLocalPosition 		= Vector3.zero;
	public Vector3	m_SlowFXLocalEulerAngle		= Vector3.zero;
}
