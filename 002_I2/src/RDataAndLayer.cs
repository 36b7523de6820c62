/*
 * Pairs a ScreenManager.Layer with an RData screen entry.
 */
using UnityEngine;
using System;
using FrimaEngine;

[Serializable]
public struct RDataAndLayer
{
    public ScreenManager.Layer m_Layer;
    public RData m_Screen;
}
