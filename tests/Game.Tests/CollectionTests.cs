using FrimaEngine;
using Xunit;

/// <summary>Job 20: the power quests of the collection screen.</summary>
public class CollectionTests : ProgressionGameTest
{
	// The first quest needs two powers: it is completed, with a chest to open, only once both are unlocked, and until its
	// chest has been opened (its saved status COMPLETED).
	[Theory]
	[InlineData(0, false, PowerQuestStatus.NOT_STARTED, false)]
	[InlineData(1, false, PowerQuestStatus.NOT_STARTED, false)]
	[InlineData(2, false, PowerQuestStatus.COMPLETED, true)]
	[InlineData(2, true, PowerQuestStatus.COMPLETED, false)]
	public void QuestCompletesWhenAllItsPowersAreUnlocked(int aUnlocked, bool aOpened, PowerQuestStatus aStatus, bool aToOpen)
	{
		WorldMapTests.LoadPowers();
		PowerQuestProgressionManager lQuests = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression;
		PowerQuestData lQuest = lQuests.m_PowerQuests.m_Quests[0];
		ProgressionManager.PowerProgressionManager.ClearProgression();
		for (int i = 0; i < aUnlocked; i++) ProgressionManager.PowerProgressionManager.UnlockPower(lQuest.m_PowerRequired[i]);
		if (aOpened) lQuests.m_PowerQuestProgressions[0].m_Status = PowerQuestStatus.COMPLETED;
		int lNoMore = 0;
		lQuests.OnNoMoreQuestToOpened += () => lNoMore++;

		Assert.Equal(aStatus, PowerQuest.ValidateQuest(lQuest));
		Assert.Equal(aToOpen, lQuests.HasPowerQuestToOpen());
		Assert.Equal(aToOpen ? 0 : 1, lNoMore);
	}
}
