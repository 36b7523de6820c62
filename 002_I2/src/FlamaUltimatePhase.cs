/*
 * Serializable settings for one phase: max HP, damage factor and actions.
 */
using System;
using UnityEngine;

[Serializable]
public class FlamaUltimatePhase
{
    public float m_MaxHP;
    public float m_DamageFactor;
	public System.Collections.Generic.List<FlamaUltimateAction>   m_Actions;
}
