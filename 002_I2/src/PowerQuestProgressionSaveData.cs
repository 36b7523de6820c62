/*
 * Saved quest statuses, held as an array of PowerQuestStatus values.
 */
using UnityEngine;
using System;

[Serializable]
public struct PowerQuestProgressionSaveData
{
    public PowerQuestStatus[] m_PowerQuestStatusList;
}
