using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>The power collection screen, its quests and the try battle.</summary>
public class CollectionTests : ProgressionGameTest
{
	static PowerQuestProgressionManager Quests { get { return MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression; } }

	static int Bits { get { return Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit); } }

	/// <summary>The main menu with exactly these powers unlocked, then the vehicle menu's collection button.</summary>
	static PowerCollectionScreen OpenCollection(params EPower[] aPowers)
	{
		WorldMapTests.OpenMainMenu();
		ProgressionManager.PowerProgressionManager.ClearProgression();
		foreach (EPower lPower in aPowers) ProgressionManager.PowerProgressionManager.UnlockPower(lPower);
		NavigationTests.Tap("FortrexButton", 0.5f);
		NavigationTests.Tap("PowerCollection", 2f);
		Assert.Equal(EScene.PowerCollection, WorldMapTests.Screens.CurrentLevel);
		return WorldMapTests.Shown<PowerCollectionScreen>();
	}

	// The collection opened from the main menu shows the unlocked powers available and the others locked; the quest
	// tab's completed quest pays its bits once, and then has nothing left to open, saved as COMPLETED.
	[Fact]
	public void CollectionListsTheUnlockedPowersAndAQuestChestPaysOnce()
	{
		PowerQuestData lQuest = Load<PowerQuest>("Quests/PowerQuest").m_Quests[0];
		PowerCollectionScreen lScreen = OpenCollection(lQuest.m_PowerRequired);
		PowerIcon[] lIcons = lScreen.PowerGrid.GetComponentsInChildren<PowerIcon>();
		Assert.Equal(PowerUtil.GetAllReleasedPower().Count, lIcons.Length);
		Assert.All(lIcons, i => Assert.NotNull(i.SimpleImage.sprite));
		Assert.Equal(lQuest.m_PowerRequired.OrderBy(p => p), lIcons.Where(i => i.m_CurrentState != PowerIcon.EPowerIconState.LOCKED).Select(i => i.Power).OrderBy(p => p));
		Assert.True(lScreen.PowerQuestScreen.m_IconQuest.activeSelf);

		int lBits = Bits;
		NavigationTests.Tap("Quest");
		NavigationTests.Tap("Chest");
		Assert.Equal(lBits + lQuest.m_BitReward, Bits);
		Assert.False(Program.Tap("Chest"));
		Assert.False(lScreen.PowerQuestScreen.m_IconQuest.activeSelf);
		Assert.False(Quests.HasPowerQuestToOpen());
		SaveAndReload();
		Assert.Equal(PowerQuestStatus.COMPLETED, Quests.m_PowerQuestProgressions[0].m_Status);
		Assert.Equal(lBits + lQuest.m_BitReward, Bits);
	}

	// Try it fights the try mission in its level with the selected power alone in slot 0, ready at once; its waves
	// never end in a win and drop no bits, and leaving through the pause screen returns to the collection with the wallet unchanged.
	[Fact]
	public void TryBattleReturnsToTheCollectionWithTheWalletUnchanged()
	{
		PowerCollectionScreen lScreen = OpenCollection(EPower.STRONGHOLD_OF_RESOLUTION, EPower.THUNDERSHOCK);
		Assert.True(lScreen.PowerGrid.GetComponentsInChildren<PowerIcon>().First(i => i.Power == EPower.THUNDERSHOCK).PowerButton.Press());
		int lBits = Bits;
		PlayerLoopStandIn.LevelLoaded += aLevel =>
		{
			if (aLevel != EScene.TryPower.ToString()) return;
			BattleTests.BuildArena(1);
			UnityEngine.Object.FindObjectOfType<CombatZone>().m_InfiniteSpawnEnemy = true;	// the try arena's zone spawns without end
		};
		NavigationTests.Tap("TryIt");
		Assert.True(RunUntil(() => BattleTests.Combat.GetControlledKnight() != null && BattleTests.Combat.GetControlledKnight().IsListeningInput, 20f));
		Assert.Equal(EScene.TryPower, WorldMapTests.Screens.CurrentLevel);
		Assert.Equal(new[] { EPower.THUNDERSHOCK, EPower.NONE, EPower.NONE }, MonoSingleton<InventoryManager>.Instance.GetEquippedPowers());
		CombatPowerUI lSlot = WorldMapTests.Shown<CombatHUD>().PowerHUD.PowerUI[0];
		Assert.True(RunUntil(() => lSlot.PowerReadyState.activeSelf, 5f));

		// Its slot, tapped once the wave is there, casts it (the cast clip sends its events): the enemies are blinded.
		Assert.True(RunUntil(() => BattleTests.Combat.GetEnemyList().Count > 0, 5f));
		KnightController lKnight = BattleTests.Combat.GetControlledKnight();
		Assert.True(Program.Tap("Slot0"));
		Assert.NotNull(lKnight.GetComponent<ThundershockPower>());
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Assert.True(lSlot.PowerActiveState.activeSelf);
		Assert.True(RunUntil(() => BattleTests.Combat.GetEnemyList().Any(e => !e.IsDead() && e.GetComponent<ConfusedBehaviour>() != null), 10f));
		// The first wave is beaten; past the win delay the fight goes on with the next wave, and no win comes.
		Assert.True(RunUntil(() =>
		{
			BattleTests.TapNearestEnemy();
			return CombatEnemyUtil.GetEnemyCount() == 0;
		}, 30f));
		Run(7f);
		Assert.True(BattleTests.Spawner.IsFightOngoing());
		Assert.True(CombatEnemyUtil.GetEnemyCount() > 0);
		Assert.Null(WorldMapTests.Shown<CombatResultScreenWin>());
		Assert.Equal(EScene.TryPower, WorldMapTests.Screens.CurrentLevel);
		Assert.Null(WorldMapTests.Shown<LootableObject>());
		NavigationTests.Tap("Pause", 0.5f);
		NavigationTests.Tap("QuitTryPower");
		Assert.True(RunUntil(() => WorldMapTests.Shown<PowerCollectionScreen>() != null, 20f));
		Assert.Equal(EScene.PowerCollection, WorldMapTests.Screens.CurrentLevel);
		Assert.Equal(lBits, Bits);
	}

	// The first quest needs two powers: it is completed, with a chest to open, only once both are unlocked (its chest opened:
	// see above).
	[Theory]
	[InlineData(1, false)]
	[InlineData(2, true)]
	public void QuestCompletesWhenAllItsPowersAreUnlocked(int aUnlocked, bool aCompleted)
	{
		WorldMapTests.LoadPowers();
		PowerQuestData lQuest = Quests.m_PowerQuests.m_Quests[0];
		ProgressionManager.PowerProgressionManager.ClearProgression();
		for (int i = 0; i < aUnlocked; i++) ProgressionManager.PowerProgressionManager.UnlockPower(lQuest.m_PowerRequired[i]);
		int lNoMore = 0;
		Quests.OnNoMoreQuestToOpened += () => lNoMore++;

		Assert.Equal(aCompleted, PowerQuest.ValidateQuest(lQuest) == PowerQuestStatus.COMPLETED);
		Assert.Equal(aCompleted, Quests.HasPowerQuestToOpen());
		Assert.Equal(aCompleted ? 0 : 1, lNoMore);
	}
}
