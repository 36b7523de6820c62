/*
 * Holds a set of power quests and rates one quest by how many of its required powers
 * ProgressionManager reports as unlocked.
 */
using FrimaEngine;
using UnityEngine;

public class PowerQuest:ScriptableObject
{
	public PowerQuestData[] m_Quests;
	
	public static PowerQuestStatus ValidateQuest(PowerQuestData aData)
	{
        PowerQuestStatus powerStatus = PowerQuestStatus.NOT_STARTED;
        int count = 0;
		for(int i =0 ; i < aData.m_PowerRequired.Length; ++i)
		{
            if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aData.m_PowerRequired[i]))
			{
				count ++;
			}
            else if (powerStatus != PowerQuestStatus.NOT_STARTED)
            {
                powerStatus = PowerQuestStatus.IN_PROGRESS;
            }
		}
        // Some but not all unlocked gives IN_PROGRESS, for example 2 of 3 required powers; with
        // none unlocked the result stays NOT_STARTED.
        if (count > 0 && count < aData.m_PowerRequired.Length)
        {
            powerStatus = PowerQuestStatus.IN_PROGRESS;
        }
        // All unlocked gives COMPLETED. This includes an empty m_PowerRequired, since a count of 0
        // equals a length of 0.
        if (powerStatus == PowerQuestStatus.NOT_STARTED && count == aData.m_PowerRequired.Length)
		{
            powerStatus = PowerQuestStatus.COMPLETED;
		}
        return powerStatus;
	}
}
