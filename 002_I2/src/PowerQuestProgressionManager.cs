using UnityEngine;
using System;

[Serializable]
public class PowerQuestProgressionManager
{
    public PowerQuestProgression[] m_PowerQuestProgressions;
    public PowerQuest m_PowerQuests;

    public event Action OnNoMoreQuestToOpened;

    public void Init()
    {
        // One entry per configured quest; HasPowerQuestToOpen walks both arrays by the same index,
        // so their lengths must match.
        m_PowerQuestProgressions = new PowerQuestProgression[m_PowerQuests.m_Quests.Length];
    }

    /// <summary>
    /// Checks if there are any Power Quests available, i.e. don't have a notification about "you opened all challenges"
    /// uneded yet.
    /// </summary>
    public bool HasPowerQuestToOpen()
    {
        for (int i = 0; i < m_PowerQuestProgressions.Length; i++)
        {
            var lStatus = m_PowerQuestProgressions[i].m_Status;
			var lPowerQuestStatus = PowerQuest.ValidateQuest(m_PowerQuests.m_Quests[i]);
			if (lPowerQuestStatus == PowerQuestStatus.COMPLETED && lStatus != PowerQuestStatus.COMPLETED)
            {
                return true;
            }
        }

        // Raised on every call that finds nothing to open, so repeated calls raise it repeatedly.
        if (OnNoMoreQuestToOpened != null)
        {
            OnNoMoreQuestToOpened();
        }

        return false;
    }
}
