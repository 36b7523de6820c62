using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;
using static NavigationTests;

public class CheatTests : GameTest, IClassFixture<ServerFixture>
{
	readonly ServerFixture mServer;

	public CheatTests(ServerFixture aServer) { mServer = aServer; }

	[Fact]
	public void CheatPanelStaysClosedWithoutTheDebugFileAndItsPanelsActThroughTheManagers()
	{
		// A first start: Play begins the tutorial, which clears the powers the boot unlocked, and opens its world map.
		TutorialTests.BuildLevelsOnLoad();
		TutorialTests.BootToSplash(mPersistentPath, mServer.Url);
		Tap("Play");
		Run(2f);
		PowerProgressionManager lPowers = ProgressionManager.PowerProgressionManager;
		Assert.False(lPowers.IsPowerUnlocked(EPower.CLONING));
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
		lPowers.ScanEnergy = 0;
		// A fake scan without energy shows the recharge popup, whose OK closes it with no callback to answer.
		Tap("FakeScan");
		Assert.True(RunUntil(() => Shown<NexoChargePopup>() != null, 5f));
		Tap("OK");
		Assert.Null(Shown<NexoChargePopup>());
		Assert.False(lPowers.IsPowerUnlocked(EPower.CLONING));
		Tap("MaxEnergy");
		Assert.Equal(lPowers.ScanEnergyMax, lPowers.ScanEnergy);
		Tap("UnlockAllPowers");
		Assert.All(PowerUtil.GetBasicPower(), p => Assert.Equal(PowerUtil.IsPowerReleased(p.PowerID), lPowers.IsPowerUnlocked(p.PowerID)));
		Assert.False(lPowers.IsPowerUnlocked(EPower.BOOMERANG));
		Assert.True(lPowers.IsPowerUnlocked(EPower.CLONING));

		Tap("BackCheats");
		Assert.False(Shown<CheatScreen>().PowerCheatsPanel.gameObject.activeSelf);
		Assert.True(Shown<CheatScreen>().SectionSelectionPanel.gameObject.activeSelf);
		Tap("ProgressionSection");
		int lLevel = MonoSingleton<ProgressionManager>.Instance.TeamLevel;
		Tap("LevelUp");
		Assert.Equal(lLevel + 1, MonoSingleton<ProgressionManager>.Instance.TeamLevel);
	}
}
