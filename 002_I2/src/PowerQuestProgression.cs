/*
 * Pairs a quest Name string with its PowerQuestStatus value.
 */
using UnityEngine;
using System;

[Serializable]
public struct PowerQuestProgression
{
    public string Name;
    public PowerQuestStatus m_Status;
}
