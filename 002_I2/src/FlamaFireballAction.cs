/*
 * Serializable action data: a trigger time and an m_Ammount value.
 */
using UnityEngine;
using System;

[Serializable]
public struct FlamaFireballAction
{
    public float m_TriggerTime;
    public int m_Ammount;
}
