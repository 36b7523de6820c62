/*
 * Tutorial save state: active flag, current step index, and the list of completed ETutorialStep
 * values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public struct TutorialData
{
    public bool m_IsTutorialActive;
    public int m_CurrentTutorialStepIndex;
    public List<ETutorialStep> m_CompletedTutorialStep;
}
