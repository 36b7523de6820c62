/*
 * Serializable action data holding only a trigger time.
 */
using UnityEngine;
using System;

[Serializable]
public struct InfernoAction
{
    public float m_TriggerTime;
}
