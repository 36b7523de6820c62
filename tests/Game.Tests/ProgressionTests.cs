using System;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// The launcher scene's managers with the design bundles opened and a new profile started, as the
/// boot leaves them (shared by the equipment, garage, loot and progression tests).
/// </summary>
public abstract class ProgressionGameTest : GameTest
{
	protected ProgressionGameTest()
	{
		LaunchManagers();
	}

	protected static Wallet Wallet { get { return MonoSingleton<InventoryManager>.Instance.Wallet; } }

	protected static T Load<T>(string aPath) where T : UnityEngine.Object
	{
		return new RData { m_Path = aPath }.target as T;
	}

	/// <summary>Saves, then loads the save back into freshly cleared managers.</summary>
	protected static void SaveAndReload()
	{
		// SaveManager is internal to the game's assembly: reached the way the managers reach it, as the singleton.
		Type lType = typeof(ProgressionManager).Assembly.GetType("SaveManager");
		object lSave = lType.BaseType.GetProperty("Instance").GetValue(null);
		lType.GetMethod("SaveGameData").Invoke(lSave, new object[] { null });
		lType.GetMethod("LoadGameData").Invoke(lSave, new object[] { null });
		Run(0.1f);
	}
}

/// <summary>XP from a won battle raises the team level at the table's thresholds.</summary>
public class ProgressionTests : ProgressionGameTest
{
	// Mission 1's result screen adds its 100 XP: the team reaches level 2, which the screen shows, Clay's stats rise, and the save keeps them.
	[Fact]
	public void WonBattleXpRaisesTeamLevelAndKnightStatsAndIsSaved()
	{
		ProgressionManager lProgression = MonoSingleton<ProgressionManager>.Instance;
		KnightProgressionInfo lClay = ProgressionManager.KnightProgressionManager.GetKnightProgression(EKnightType.Clay);
		int lLevelUps = 0;
		lProgression.OnTeamlevelUp += l => lLevelUps++;
		Assert.Equal(20, lClay.CurrentLevelProgression.Attack);

		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();	// as the boot does
		MissionData lMission = BattleTests.Mission("Mission01");
		BattleTests.StartBattle(lMission);
		BattleTests.FightZone();
		BattleTests.OpenLastChest();
		BattleTests.TapThroughEndEvent();
		CombatResultScreenWin lResult = null;
		Assert.True(RunUntil(() => (lResult = UnityEngine.Object.FindObjectOfType<CombatResultScreenWin>()) != null, 30f));
		Run(0.1f);	// the screen's start hides Next until its flow has added the XP
		Assert.True(RunUntil(() => lResult.m_NextButton.activeInHierarchy, 20f));

		Assert.Equal(lMission.EndBattleXP, lProgression.EarnedXP);
		Assert.Equal(2, lProgression.TeamLevel);
		Assert.Equal("2", lResult.m_LevelNumberLabel.text);
		Assert.Equal(1, lLevelUps);
		Assert.Equal(24, lClay.CurrentLevelProgression.Attack);
		Assert.Equal(28, lClay.NextLevelProgression.Attack);
		SaveAndReload();
		Assert.Equal(100, lProgression.EarnedXP);
		Assert.Equal(2, lProgression.TeamLevel);
	}

	// The scan-energy cap steps up at team levels 10 and 20.
	[Theory]
	[InlineData(99, 1, 0.99f, 4f)]
	[InlineData(100, 2, 0f, 4f)]
	[InlineData(3200, 10, 0f, 8f)]
	[InlineData(23500, 24, 0f, 10f)]
	public void LevelThresholdsAndBarFill(int aXp, int aLevel, float aFill, float aEnergyCap)
	{
		MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(aXp, true);
		CharacterLevelManager lLevels = MonoSingleton<CharacterLevelManager>.Instance;
		Assert.Equal(aLevel, lLevels.CharacterLevel);
		Assert.Equal(aLevel == 24, lLevels.IsMaxCharacterLevel);
		Assert.Equal(aLevel == 24 ? 1f : aFill, lLevels.GetExperienceBarFillAmount(), 3);
		Assert.Equal(aEnergyCap, ProgressionManager.PowerProgressionManager.ScanEnergyMax);
	}
}
