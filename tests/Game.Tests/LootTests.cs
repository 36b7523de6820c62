/*
 * These tests cover the loot and currency rules on the fresh profile that ProgressionGameTest sets
 * up. A won boss mission is played through its result screen to the world map, and then the bits
 * and blueprints shown are checked against the wallet and inventory, both before and after
 * SaveAndReload. Eight hundred rolls on one loot table are tallied against bands. Wallet earn and
 * debit pairs are checked against the earned, spent and stored totals. The daily bonus chests are
 * tapped through their wait, pickup and choose steps, with the timer's duration forced to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>A won battle's memory bits and blueprint roll, the loot-table weights and the wallet's rules; the daily bonus chest.</summary>
public class LootTests : ProgressionGameTest
{
	/// <summary>
	/// A getter, so each read fetches the singleton anew, including after SaveAndReload.
	/// </summary>
	static InventoryManager Inventory { get { return MonoSingleton<InventoryManager>.Instance; } }

	// A won boss mission (its blueprint roll always wins) rolls one blueprint per loot table on its result screen, and pays its bits.
	[Fact]
	public void WonBattlePaysMemoryBitsAndRollsABlueprintIntoTheSavedInventory()
	{
		MonoSingleton<DialogManager>.Instance.LoadDialogPopup();	// as the boot does
		MissionData lMission = BattleTests.Mission("Mission02");
		BattleTests.WinTwoZoneMission(lMission);
		// What the screen shows gained: the battle's bits and the end reward.
		int lShown = 0;
		// The wait lasts until the win screen exists and its bits-gained label parses as an
		// integer; the parsed value stays in lShown for the checks below.
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CombatResultScreenWin>() != null
			&& int.TryParse(UnityEngine.Object.FindObjectOfType<CombatResultScreenWin>().m_MemoryBitsGained.GetComponent<TMPro.TextMeshProUGUI>().text, out lShown), 40f));
		// Next is tapped only once XP is earned, which means the screen's flow has added it;
		// RunUntil retries the tap until both conditions hold.
		Assert.True(RunUntil(() => MonoSingleton<ProgressionManager>.Instance.EarnedXP > 0 && Program.Tap("Next"), 40f));
		Assert.True(RunUntil(() => Program.Tap("BigWorldMap"), 20f));	// shown once the bits are paid and saved
		// This sums Clay's blueprints over every equipment slot and vehicle part slot, so a
		// blueprint in any slot counts; as a Func it is re-evaluated after the reload.
		Func<int> lBlueprints = () => Enum.GetValues(typeof(EBlueprintEquipmentSlotType)).Cast<EBlueprintEquipmentSlotType>().Sum(s => Inventory.GetBlueprintCountForKnightEquipmentSlot(EKnightType.Clay, s))
			+ Enum.GetValues(typeof(EBlueprintVehiclePartType)).Cast<EBlueprintVehiclePartType>().Sum(s => Inventory.GetBlueprintCountForVehiculeSlot(EKnightType.Clay, s));
		CombatResultScreenWin lScreen = UnityEngine.Object.FindObjectOfType<CombatResultScreenWin>();
		Assert.True(lScreen.m_blueprints[0].m_BlueprintUIGO.activeSelf && lScreen.m_blueprints[1].m_BlueprintUIGO.activeSelf);
		// Two active widgets plus a total of two means one blueprint per table was both shown and
		// stored.
		Assert.Equal(2, lBlueprints());
		int lBits = Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
		Assert.True(lShown >= lMission.EndBattleLoot);
		// Stored equals shown only because the wallet held no bits before this battle.
		Assert.Equal(lShown, lBits);
		Assert.Equal(lBits.ToString(), lScreen.m_MemoryBitsBank.GetComponent<TMPro.TextMeshProUGUI>().text);
		SaveAndReload();
		Assert.Equal(lBits, Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
		Assert.Equal(2, lBlueprints());
	}

	[Fact]
	public void BlueprintRollFollowsTheWeightsAndSkipsFullStacks()
	{
		LootTable lTable = Load<LootTable>("Tables/ClayEquipment");
		Blueprint lWeapon = Load<Blueprint>("Blueprints/ClayWeapon");
		while (!Inventory.IsBlueprintStackFull(lWeapon)) Inventory.AddBlueprintToInventory(lWeapon, EEconomyEventLocation.LoadSaveGame);
		Dictionary<string, int> lCounts = new Dictionary<string, int>();
		// Over 800 rolls, the band 160 to 260 is 20% to 32.5% of the rolls, and 240 to 360 is 30%
		// to 45%.
		for (int i = 0; i < 800; i++)
		{
			string lName = MonoSingleton<LootManager>.Instance.ResultScreenBlueprintReward(lTable, EBattleType.EASY, 1f, false).m_ItemName;
			lCounts[lName] = lCounts.TryGetValue(lName, out int n) ? n + 1 : 1;
		}
		Assert.False(lCounts.ContainsKey(lWeapon.m_ItemName));
		Assert.InRange(lCounts["ClayShoulderPadsBlueprint"], 160, 260);
		Assert.InRange(lCounts["ClayHelmetBlueprint"], 240, 360);
		// Passing 0.0000001 instead of 1 makes the same call return null, so that argument gates
		// whether any blueprint is given at all.
		Assert.Null(MonoSingleton<LootManager>.Instance.ResultScreenBlueprintReward(lTable, EBattleType.EASY, 0.0000001f, false));
	}

	/// <summary>
	/// In the first case the 50 debit exceeds the 30 earned and spent stays 0; in the second the
	/// exact 30 debit goes through, moving all 30 into spent.
	/// </summary>
	[Theory]
	[InlineData(30, 50, 30u, 0u)]
	[InlineData(30, 30, 30u, 30u)]
	public void WalletKeepsEarnedAndSpentApartAndRefusesOverdraft(int aEarned, int aDebit, uint aEarnedAfter, uint aSpentAfter)
	{
		Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, aEarned, EEconomyEventLocation.LoadSaveGame);
		Assert.Equal(aDebit <= aEarned, Wallet.CanDebitCurrencyByType(ECurrencyType.MemoryBit, aDebit));
		// The debit is called even when refused; the expected values show a refused debit changes
		// nothing.
		Wallet.DebitCurrencyByType(ECurrencyType.MemoryBit, aDebit, EEconomyEventLocation.KnightUpgradeScreen);
		Assert.Equal(aEarnedAfter, Wallet.GetEarnedCurrencyByType(ECurrencyType.MemoryBit));
		Assert.Equal(aSpentAfter, Wallet.GetSpentCurrencyByType(ECurrencyType.MemoryBit));
		// Stored is earned minus spent: 30 − 0 = 30, and 30 − 30 = 0.
		Assert.Equal((int)(aEarnedAfter - aSpentAfter), Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
	}

	[Fact]
	public void DailyBonusChestPaysOncePerTimerAndKeepsItsStepSaved()
	{
		ProgressionManager lProgression = MonoSingleton<ProgressionManager>.Instance;
		lProgression.m_DailyBonusTutorialDone = true;
		WorldMapTests.BuildMap(EZone.Onboarding, null);
		NavigationTests.Tap("DailyBonus");
		DailyBonusPopup lPopup = UnityEngine.Object.FindObjectOfType<DailyBonusPopup>();
		// Rewards are counted as bits plus Clay helmet blueprints; this is a Func so each read is
		// current.
		Func<int> lRewards = () => Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit) + Inventory.GetBlueprintCountForKnightEquipmentSlot(EKnightType.Clay, EBlueprintEquipmentSlotType.Helmet);

		NavigationTests.Tap("Chest1");
		Assert.Equal(EDailyBonusStep.STEP_WAIT, lProgression.m_DailyBonusStep);
		// The first tap starts an eight-hour wait; the 7.99 lower bound allows for the time
		// already run.
		Assert.InRange(lProgression.m_DailyBonusTimer.RemainingTime.TotalHours, 7.99, 8);
		NavigationTests.Tap("Chest1");
		// A tap while waiting pays nothing.
		Assert.Equal(0, lRewards());
		// The eight hours go by.
		lProgression.m_DailyBonusTimer.Duration = TimeSpan.Zero;
		// With a zero duration the timer has run out; one short run lets the game move the step to
		// pickup.
		Run(0.1f);
		Assert.Equal(EDailyBonusStep.STEP_PICKUP, lProgression.m_DailyBonusStep);

		NavigationTests.Tap("Chest1");
		int lPaid = lRewards();
		Assert.True(lPaid > 0);
		Assert.Equal(EDailyBonusStep.STEP_CHOOSE, lProgression.m_DailyBonusStep);
		// Seven seconds lets every chest of the popup show before the second one is tapped.
		Run(7f);
		Assert.All(lPopup.m_DailyBonusChest, c => Assert.True(c.gameObject.activeSelf));
		NavigationTests.Tap("Chest2");
		// Choosing a chest after the pickup adds nothing more.
		Assert.Equal(lPaid, lRewards());
		SaveAndReload();
		// After the reload, the step, the chosen chest and the running timer all come from the
		// save.
		Assert.Equal(EDailyBonusStep.STEP_WAIT, lProgression.m_DailyBonusStep);
		Assert.Equal(2, lProgression.m_DailyBonusChoosedChest);
		Assert.True(lProgression.m_DailyBonusTimer.Ongoing);
	}
}
