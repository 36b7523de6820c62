/*
 * Carries the poison damage per hit from the power to the trail.
 */
using UnityEngine;
using System;

[System.Serializable]
public class JungleDragonTrailEffectData : TrailEffectData
{
	public int m_PoisonDamage;
}
