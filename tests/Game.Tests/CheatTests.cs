using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;
using static NavigationTests;

public class CheatTests : GameTest
{
	[Fact]
	public void CheatPanelStaysClosedWithoutTheDebugFileAndItsPanelsActThroughTheManagers()
	{
		OpenMainMenu();
		Assert.False(CheatManagerNex.IsCheatActive);
		MonoSingleton<CheatManagerNex>.Instance.ShowCheats();
		Run(0.5f);
		Assert.Null(Shown<CheatScreen>());

		// Behind the gate: the panel as CheatManagerNex opens it once the debug file is found.
		Screens.ShowWidgetScreen(EScreen.CheatScreen);
		Run(0.5f);
		Wallet lWallet = InventoryManager.Instance.Wallet;
		int lBits = lWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
		Tap("InventorySection");
		Tap("Give1kBits");
		Assert.Equal(lBits + 100000, lWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit));

		Key(KeyCode.P);
		Assert.True(Shown<PowerCheatsPanel>().gameObject.activeSelf);
		PowerProgressionManager lPowers = ProgressionManager.PowerProgressionManager;
		lPowers.ScanEnergy = 0;
		Tap("MaxEnergy");
		Assert.Equal(lPowers.ScanEnergyMax, lPowers.ScanEnergy);
		Tap("UnlockAllPowers");
		Assert.All(PowerUtil.GetBasicPower(), p => Assert.True(ProgressionManager.PowerProgressionManager.IsPowerUnlocked(p.PowerID)));

		Tap("BackCheats");
		Assert.False(Shown<CheatScreen>().PowerCheatsPanel.gameObject.activeSelf);
		Assert.True(Shown<CheatScreen>().SectionSelectionPanel.gameObject.activeSelf);
	}
}
