/// <summary>
/// Values are implicit, so inserting or reordering members renumbers every later one. Add new
/// events at the end of their group.
/// </summary>
public enum AnalyticsEvent
{
	ApplicationLaunch,			// Just record when the app is started - good for knowing number of sessions
	FrimaAnalyticsTest,
	SplashScreen,
	TutorialLastStep,			// Record when the final step has been completed
	TutorialDialog,				// For periodic tracking of when player is on which of the 5 dialogs
	TutorialArrow,				// For periodic tracking of when player is on which of the 5 arrows
	TutorialWaitScan,			// For wait for scan functionality
	TutorialChargeAttack,		// For charged attack functionality
	Battle,						// Duration - probably not needed
	MonstersKilled,				// Number per battle
	PlayerKilled,				// Number per battle
	PowerUsedInBattle,			// Powers used in battle - dictionary
	KnightUsedInBattle,			// Knight used in battle - dictionary
	Pause,						// For pausing the game
	MemoryBitsEarned,
	MemoryBitsSpent,
	InventoryGained,			// All inventory collected, currency too?
	HighestMissionCompleted,
	PowerCollection,
	MissionsCompleted,
	RandomMissionCompleted,
	Vehicles,					// Vehicle of that mission - useful for heat map
	TeamLevel,					// Used to track and shows progress through the game
	UnlockedKnight,				// New unlocked knights
	ScanEnergy,
	MemoryBits, 
	TotalPlaytime,

	/// <summary>
	/// Members from here on name screens rather than gameplay events.
	/// </summary>
	ResultScreen,
	WorldMapScreen,
	MissionBriefScreen,
	TouchpointVideoScreen,
	PowerSelectorScreen,
	ScanScreen,
	InsufficientEnergyScreen,
	SharePowerScreen,
	PowerCollectionScreen,
	TryItScreen,			// Used in battle	
	QuestScreen,
	MainMenuScreen,
	KnightUpgradeScreen,	// Knight upgrade/equip
	VehicleUpgradeScreen,	// Vehicle upgrade and part equip
	IPHubScreen,
}
