/*
 * Carries the ice dragon's spike damage and enemy modifiers from the power to the trail effect.
 */
using UnityEngine;
using System;

[System.Serializable]
public class IceDragonTrailEffectData : TrailEffectData
{
	public int m_SpikeShatterDamage;
	public int m_SpikeRiseDamage;
	public float m_SpeedModifier;
	public float m_AttackModifier;
}
