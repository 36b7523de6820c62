/*
 * This test unlocks exactly four powers and opens the power selector for the first mission as it
 * would open for a save past its tutorial. It fills three slots by tapping a slot and then
 * pressing the matching grid icon, and confirms with Ok. Once the mission scene loads, the
 * equipped list is cleared and the save is reloaded through reflection, which shows the three
 * choices were written.
 */
using System;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>Choosing the powers of a battle in the power selector.</summary>
public class PowerSelectorTests : ProgressionGameTest
{
	// Each slot of the selector takes a power of the grid; Ok saves the equipped list and starts the battle's loading.
	[Fact]
	public void ChosenPowersAreSavedAndTheBattleLoads()
	{
		WorldMapTests.LoadPowers();
		EPower[] lPowers = { EPower.THUNDERSHOCK, EPower.ROLLING_FIREBALL, EPower.DRAGON_OF_JUSTICE, EPower.STRONGHOLD_OF_RESOLUTION };
		ProgressionManager.PowerProgressionManager.ClearProgression();
		foreach (EPower lPower in lPowers) ProgressionManager.PowerProgressionManager.UnlockPower(lPower);
		MonoSingleton<TutorialManager>.Instance.SetCompletedSingleTutorialFromSaveGame(ETutorialStep.PowerSelectorMain);	// as a save past its tutorial
		MissionData lMission = Load<MissionData>("Battle/Mission01");
		WorldMapTests.Screens.ChangeLevel(EScene.PowerSelectorBattle, true, new ScreenInfo(EScreen.PowerSelectorCollection, new object[] { lMission }), true, false, true);
		Run(2f);
		PowerSelectorCollection lSelector = WorldMapTests.Shown<PowerSelectorCollection>();
		// The grid shows one icon per unlocked power, so four here.
		Assert.Equal(lPowers.Length, lSelector.PowerGrid.GetComponentsInChildren<PowerIcon>().Length);
		// Confirm starts hidden while no slot is filled.
		Assert.False(lSelector.ConfirmButton.gameObject.activeSelf);

		for (int i = 0; i < 3; i++)
		{
			NavigationTests.Tap("Slot" + i, 0.5f);
			Assert.True(lSelector.PowerGrid.GetComponentsInChildren<PowerIcon>().First(c => c.Power == lPowers[i]).PowerButton.Press());
			Run(0.5f);
			Assert.Equal(lPowers[i], lSelector.SelectedPowerIcon[i].m_PowerIcon.Power);
		}
		string lSave = Path.Combine(mPersistentPath, "SaveGame.bin");
		// The save file is removed, so the later load can only read what Ok writes.
		File.Delete(lSave);
		NavigationTests.Tap("Ok", 0.5f);
		Assert.True(RunUntil(() => Application.loadedLevelName == lMission.m_Scene.ToString(), 10f));

		// Clearing first means a matching list cannot come from memory left over from before the
		// load.
		MonoSingleton<InventoryManager>.Instance.ClearEquipedPower();
		Type lType = typeof(ProgressionManager).Assembly.GetType("SaveManager");
		// SaveManager is reached through its singleton by reflection, as in SaveAndReload.
		lType.GetMethod("LoadGameData").Invoke(lType.BaseType.GetProperty("Instance").GetValue(null), new object[] { null });
		Run(0.1f);
		// Only the first three are compared; the fourth slot was never set.
		Assert.Equal(lPowers.Take(3), MonoSingleton<InventoryManager>.Instance.GetEquippedPowers().Take(3));
	}
}
