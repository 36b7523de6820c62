using System;
using System.IO;
using System.Linq;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// Power data as the boot loads it, a power slot of the combat HUD charging and casting, and the
/// status effects powers put on characters.
/// </summary>
public class PowerTests : GameTest
{
	public PowerTests()
	{
		// The launcher scene's managers, without the boot chain.
		foreach (string lFile in Directory.GetFiles(Path.Combine(AssetStandIn.Root, "Launcher"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
		{
			string lName = Path.GetFileNameWithoutExtension(lFile);
			if (lName != "ManagerLauncher") UnityEngine.Object.Instantiate(Resources.Load("Launcher/" + lName));
		}
		foreach (string lBundle in new[] { "DesignBalancing/Item", "DesignBalancing/Progression", "DesignBalancing/Zone", "Power/Design/Data" })
		{
			OpenBundles(lBundle);
		}
		MonoSingleton<ProgressionManager>.Instance.InitProgression();
		// The boot's power step (TestPowerStarter.LoadPowerData).
		TestPowerStarter lStarter = new GameObject("Starter").AddComponent<TestPowerStarter>();
		lStarter.enabled = false;
		lStarter.StartCoroutine("LoadPowerData");
		Run(0.1f);
	}

	#region Helpers
	/// <summary>A knight as CombatManager sets it up: its prefab with its controller, controlled.</summary>
	static KnightController SpawnKnight()
	{
		KnightData lData = EKnightMap.GetKnightData(EKnightType.Clay);
		GameObject lKnight = UnityEngine.Object.Instantiate(lData.m_VisualReference.target) as GameObject;
		KnightController lController = lKnight.AddComponent(lData.CharacterScriptClass) as KnightController;
		lController.InitKnightController();
		MonoSingleton<CombatManager>.Instance.GetKnightList().Add(lController);
		return lController;
	}
	#endregion

	[Fact]
	public void BootLoadsPowerDataAndUnlocksMappedPowers()
	{
		PowerProgressionManager lProgression = ProgressionManager.PowerProgressionManager;
		Assert.True(lProgression.IsPowerUnlocked(TutorialManager.INITIAL_POWER));
		Assert.False(lProgression.IsPowerUnlocked(EPower.SIDEKICK));
		Assert.True(PowerUtil.IsPowerReleased(EPower.CLONING));
		Assert.Equal(typeof(StrongholdOfResolutionPower), PowerUtil.GetPowerData(EPower.STRONGHOLD_OF_RESOLUTION).m_PowerScriptClass);
		Assert.Equal(lProgression.m_DefaultEnergy, lProgression.ScanEnergy);
	}

	[Fact]
	public void StackedStatusEffectsAddUpAndEachEndsOnItsOwn()
	{
		KnightController lKnight = SpawnKnight();
		float lBase = lKnight.GetMoveSpeed();
		foreach (float lDuration in new[] { 1f, 2f })
		{
			ChangeMoveSpeedEffect lEffect = lKnight.AddStatusEffect<ChangeMoveSpeedEffect>();
			lEffect.Init(new ChangeMoveSpeedEffectData { SpeedMultiplier = 0.25f, m_Duration = lDuration, m_StatusClass = typeof(ChangeMoveSpeedEffect) });
		}
		Assert.Equal(lBase + 0.5f, lKnight.GetMoveSpeed(), 3);
		Run(1.5f);
		Assert.Single(lKnight.GetComponents<ChangeMoveSpeedEffect>());
		Assert.Equal(lBase + 0.25f, lKnight.GetMoveSpeed(), 3);
		Run(1f);
		Assert.Empty(lKnight.GetComponents<ChangeMoveSpeedEffect>());
		Assert.Equal(lBase, lKnight.GetMoveSpeed(), 3);
	}

	[Theory]
	[InlineData(0.5f, false)]
	[InlineData(1f, true)]
	public void SlotIsReadyOnlyOnceKnightHitsFillItsRechargeRate(float aShareOfRate, bool aReady)
	{
		CombatPowerUI lSlot = (UnityEngine.Object.Instantiate(Resources.Load("Powers/CombatPowerSlot")) as GameObject).GetComponent<CombatPowerUI>();
		Run(0.1f);
		PowerData lData = PowerUtil.GetPowerData(EPower.STRONGHOLD_OF_RESOLUTION);
		lSlot.SetPower(lData);
		Assert.True(lSlot.PowerChargingState.activeSelf);
		// What KnightController.HitEnemies gives for its hits, in two swings.
		for (int i = 0; i < 2; i++)
		{
			MonoSingleton<PowerActivationManager>.Instance.ChargePower(lData.RechargeRate * aShareOfRate / 2f);
			Run(0.5f);
		}
		Assert.Equal(aReady, lSlot.PowerReadyState.activeSelf);
		Assert.Equal(!aReady, lSlot.PowerChargingState.activeSelf);
	}
}
