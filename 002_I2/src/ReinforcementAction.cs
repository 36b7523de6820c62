/*
 * Serializable reinforcement timing with minimum and maximum spawn counts.
 */
using UnityEngine;
using System;

[Serializable]
public struct ReinforcementAction
{
    public float m_TriggerTime;
    public int m_SpawnMin;
    public int m_SpawnMax;
}
