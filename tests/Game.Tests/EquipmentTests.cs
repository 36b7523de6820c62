using System;
using FrimaEngine;
using Xunit;

/// <summary>Knight equipment upgrades on the equipment screen, paid with memory bits and blueprints, timed, picked up.</summary>
public class EquipmentTests : ProgressionGameTest
{
	static KnightEquipmentProgressionManager Equipment { get { return ProgressionManager.EquipmentProgressionManager; } }

	static KnightEquipmentProgressionData Slot(EBlueprintEquipmentSlotType aSlot)
	{
		return Equipment.GetEquipmentSlotProgressionForKnight(aSlot, EKnightType.Clay);
	}

	/// <summary>Gives the slots' blueprints, with the bits the blueprint level also debits.</summary>
	static void GiveBlueprints(params string[] aSlots)
	{
		foreach (string lSlot in aSlots)
		{
			for (int i = 0; i < 2; i++) MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(Load<Blueprint>("Blueprints/Clay" + lSlot), EEconomyEventLocation.LoadSaveGame);
		}
		Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, 2 * aSlots.Length, EEconomyEventLocation.LoadSaveGame);
	}

	/// <summary>The upgrade room's spawner with the room's upgrade FX (off until an upgrade), as the scene holds them.</summary>
	static void BuildRoom()
	{
		KnightUpgradeFXHandler lHandler = new UnityEngine.GameObject("UpgradeFX").AddComponent<KnightUpgradeFXHandler>();
		lHandler.m_UpgradeFXs = new System.Collections.Generic.List<UpgradeFx>();
		foreach (string lAttach in new[] { "Helmet", "Chest", "Chest", "Weapon" })
		{
			// Loaded with the scene: the FX component is off, so it is never enabled before an upgrade.
			UnityEngine.GameObject lObject = new UnityEngine.GameObject("FX" + lAttach);
			lObject.SetActive(false);
			lObject.transform.SetParent(lHandler.transform);
			UpgradeFx lFx = lObject.AddComponent<UpgradeFx>();
			lFx.m_TargetAttachPointName = lFx.m_TargetVolumeAttachPointName = lAttach;
			lFx.m_UpgradeVolumes = new System.Collections.Generic.List<UnityEngine.GameObject>();
			lFx.enabled = false;
			lObject.SetActive(true);
			lHandler.m_UpgradeFXs.Add(lFx);
		}
		new UnityEngine.GameObject("KnightSpawn").AddComponent<EquipmentKnigthSpawnManager>().m_UpgradeFXHandler = lHandler;
	}

	/// <summary>Waits for the room's screen, then its Next button switches from Clay to Lance.</summary>
	static KnightEquipmentScreen ScreenSwitchedToLance()
	{
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<KnightEquipmentScreen>() != null, 5f));
		Run(0.2f);
		KnightEquipmentScreen lScreen = UnityEngine.Object.FindObjectOfType<KnightEquipmentScreen>();
		Assert.True(lScreen.m_NextKnightButton.Press());
		Assert.Equal(EKnightType.Lance, EquipmentKnigthSpawnManager.Instance.CurrentKnightType);
		Run(0.2f);
		return lScreen;
	}

	/// <summary>In the upgrade room, Clay's helmet: its first level is paid with blueprints and picked up once built.</summary>
	static KnightEquipmentSlotView HelmetFirstLevelPickedUp()
	{
		BuildRoom();
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.KnightEquipmentScreen);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<KnightEquipmentScreen>() != null, 5f));
		Run(0.2f);
		KnightEquipmentSlotView lHelmet = UnityEngine.Object.FindObjectOfType<KnightEquipmentScreen>().EquipmentSlotList[(int)EBlueprintEquipmentSlotType.Helmet];
		GiveBlueprints("Helmet");
		Assert.True(lHelmet.UpgradeButton.Press());
		Assert.True(RunUntil(() => lHelmet.ConfirmButton.gameObject.activeInHierarchy, 5f));
		Assert.True(lHelmet.ConfirmButton.Press());
		return lHelmet;
	}

	[Theory]
	[InlineData(49, false)]
	[InlineData(50, true)]
	public void MemoryBitLevelCostsItsPriceAndCompletesWithoutPickupAfterItsTimer(int aBits, bool aAccepted)
	{
		KnightEquipmentSlotView lHelmet = HelmetFirstLevelPickedUp();
		Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, aBits, EEconomyEventLocation.LoadSaveGame);

		Assert.True(lHelmet.ImproveButton.gameObject.activeInHierarchy);
		Assert.Equal(aAccepted, lHelmet.ImproveButton.Press());
		Assert.Equal(aAccepted ? 0 : aBits, Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
		Assert.Equal(2, Slot(EBlueprintEquipmentSlotType.Helmet).Level);
		Assert.Equal(aAccepted, Slot(EBlueprintEquipmentSlotType.Helmet).UpgradeTimer.Ongoing);
		Assert.Equal(aAccepted, RunUntil(() => Slot(EBlueprintEquipmentSlotType.Helmet).Level == 3, 5f));
		Assert.False(Slot(EBlueprintEquipmentSlotType.Helmet).IsUpgradeReadyToCollect);
		// Back while the reached level's bar fills leaves the room.
		Assert.True(UnityEngine.Object.FindObjectOfType<KnightEquipmentScreen>().m_BackButton.Press());
		Run(1.5f);
	}

	// The cheat panel's restart clears the progression while a memory-bit level builds: the level's timer ending later leaves the fresh helmet alone.
	[Fact]
	public void RestartWhileAMemoryBitLevelBuildsLeavesTheClearedProgressionAlone()
	{
		KnightEquipmentSlotView lHelmet = HelmetFirstLevelPickedUp();
		Wallet.AddCurrencyByType(ECurrencyType.MemoryBit, 50, EEconomyEventLocation.LoadSaveGame);
		Assert.True(lHelmet.ImproveButton.Press());
		Assert.True(Slot(EBlueprintEquipmentSlotType.Helmet).UpgradeTimer.Ongoing);

		// The panel as CheatManagerNex opens it once the debug file is found; its restart goes back to the logo and the splash screen.
		NavigationTests.Screens.ShowWidgetScreen(EScreen.CheatScreen);
		Run(0.5f);
		NavigationTests.Tap("SystemSection", 0.5f);
		NavigationTests.Tap("Restart", 3f);
		Assert.NotNull(NavigationTests.Shown<SplashScreen>());
		Assert.Equal(1, Slot(EBlueprintEquipmentSlotType.Helmet).Level);
		DeviceClockStandIn.Pass(TimeSpan.FromSeconds(5));
		Run(0.5f);
		Assert.Equal(1, Slot(EBlueprintEquipmentSlotType.Helmet).Level);
		Assert.False(Slot(EBlueprintEquipmentSlotType.Helmet).UpgradeTimer.Ongoing);
	}

	// The weapon and the armor upgraded together, or the armor alone: the knight shows its upgrades, then the room is usable again.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void EquipmentScreenSwitchesKnightsAndItsSlotClicksUpgradeAndPickUp(bool aWithWeapon)
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		BuildRoom();
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.KnightEquipmentScreen);
		KnightEquipmentScreen lScreen = ScreenSwitchedToLance();
		Assert.True(lScreen.m_PreviousKnightButton.Press());
		Assert.Equal(EKnightType.Clay, EquipmentKnigthSpawnManager.Instance.CurrentKnightType);
		Run(0.2f);

		KnightEquipmentSlotView lWeapon = lScreen.EquipmentSlotList[(int)EBlueprintEquipmentSlotType.Weapon];
		KnightEquipmentSlotView lArmor = lScreen.EquipmentSlotList[(int)EBlueprintEquipmentSlotType.Armor];
		Assert.False(lWeapon.UpgradeButton.Press());
		GiveBlueprints(aWithWeapon ? new[] { "Weapon", "Armor" } : new[] { "Armor" });
		Assert.Equal(aWithWeapon, lWeapon.UpgradeButton.Press());
		Assert.True(lArmor.UpgradeButton.Press());

		Assert.Equal(0, MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForKnightEquipmentSlot(EKnightType.Clay, EBlueprintEquipmentSlotType.Armor));
		Assert.Equal(0, Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));
		Assert.True(Slot(EBlueprintEquipmentSlotType.Armor).UpgradeTimer.Ongoing);
		Assert.True(lArmor.BuildView.gameObject.activeSelf);
		Assert.True(RunUntil(() => lArmor.ConfirmButton.gameObject.activeInHierarchy && lWeapon.ConfirmButton.gameObject.activeInHierarchy == aWithWeapon, 5f));
		Assert.Equal(1, Slot(EBlueprintEquipmentSlotType.Armor).Level);
		Assert.Equal(aWithWeapon, lWeapon.ConfirmButton.Press());
		Assert.True(lArmor.ConfirmButton.Press());

		Assert.Equal(2, Slot(EBlueprintEquipmentSlotType.Armor).Level);
		Assert.Equal(1, Slot(EBlueprintEquipmentSlotType.Armor).UnlockedTier);
		Assert.Equal(aWithWeapon ? 5 : 0, Equipment.GetEquipmentAttackPowerBonus(EKnightType.Clay));
		Assert.Equal(aWithWeapon ? 0.01f : 0f, Equipment.GetEquipmentCritChanceBonus(EKnightType.Clay), 4);
		Assert.Equal(30, Equipment.GetEquipmentHitPointBonus(EKnightType.Clay));
		Assert.Equal(3, Equipment.GetEquipmentDefenseBonus(EKnightType.Clay));
		// The knight shows its upgrades, then lets the player switch knights and leave.
		Assert.False(lScreen.m_NextKnightButton.interactable);
		Assert.True(RunUntil(() => lScreen.m_NextKnightButton.interactable, 20f));
		Assert.True(lScreen.m_NextKnightButton.Press());
		Assert.Equal(EKnightType.Lance, EquipmentKnigthSpawnManager.Instance.CurrentKnightType);
		Assert.True(lScreen.m_BackButton.Press());
		Assert.Equal(EScene.WorldMap, MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel);
		SaveAndReload();
		Assert.Equal(2, Slot(EBlueprintEquipmentSlotType.Armor).Level);
		Assert.Equal(30, Equipment.GetEquipmentHitPointBonus(EKnightType.Clay));
	}

	// Each visit to the equipment room from the main menu has the room's own knight stand, so the second visit switches knights too.
	[Fact]
	public void SecondVisitToTheEquipmentRoomSwitchesKnights()
	{
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		// The room's scene holds its knight stand and its screen.
		UnityEngine.PlayerLoopStandIn.LevelLoaded += aLevel =>
		{
			if (aLevel != "KnightUpgradeRoom") return;
			BuildRoom();
			MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.KnightEquipmentScreen);
		};
		WorldMapTests.OpenMainMenu();
		for (int i = 0; i < 2; i++)
		{
			NavigationTests.Tap("Equipment", 2f);
			KnightEquipmentScreen lScreen = ScreenSwitchedToLance();
			Assert.True(lScreen.m_BackButton.Press());
			Run(2f);
			Assert.Equal(EScene.MainMenu, MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel);
		}
	}
}
