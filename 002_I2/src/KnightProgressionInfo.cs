/*
 * Holds one knight's stats for the current and next character level; IsInitialized stays false
 * until InitLevelProgression fills them.
 */
using System;

using UnityEngine;

[Serializable]
public class KnightProgressionInfo
{
    public EKnightType                      m_KnightType;
    public bool                             IsInitialized;

    public KnightLevelProgression           CurrentLevelProgression     = new KnightLevelProgression();
    public KnightLevelProgression           NextLevelProgression        = new KnightLevelProgression();

    /// <summary>
    /// Fills the two instances this object already owns through CopyFrom rather than keeping the
    /// caller's references, then marks the knight initialised.
    /// </summary>
    public void InitLevelProgression(KnightLevelProgression aCurrentLevelData, KnightLevelProgression aNextLeveData, EKnightType aType)
    {
        CurrentLevelProgression.CopyFrom(aCurrentLevelData);
        NextLevelProgression.CopyFrom(aNextLeveData);
        m_KnightType = aType;
        IsInitialized = true;
    }
}
