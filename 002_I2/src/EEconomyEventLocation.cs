/// <summary>
/// Places in the game where an economy event can originate, including the cheat menu and debug
/// sources.
/// </summary>
public enum EEconomyEventLocation
{
	KnightUpgradeScreen,
	EndBattleMissionLootTable,
	EndBattleMissionData,
	EndBattleMissionChest,
	LootInsideBattle,
	TouchPointVideo,
	PowerQuestCompletion,
	DailyBonusCompletion,
	TutorialStep,
	LoadSaveGame,
	CheatMenu,
	Debug,
}
