/*
 * Save entry pairing an EPower with its m_StartCount integer.
 */
using UnityEngine;
using System;

[Serializable]
public struct PowerProgressionData
{
    public EPower m_Power;
    public int m_StartCount;
}
