/*
 * Serializable pairing of a minimum float with a string.
 */
using UnityEngine;
using System;

[Serializable]
public struct Threshold
{
    public float m_Minimum;
    public string m_String;
}
