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
		LaunchManagers();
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

	/// <summary>Equips the powers in the first slots and fights the first mission until its enemies stand in the zone.</summary>
	static KnightController BeginBattle(params EPower[] aPowers)
	{
		for (int i = 0; i < aPowers.Length; i++) MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(i, aPowers[i]);
		MissionData lMission = new RData("Battle/Mission01", null, typeof(MissionData)).target as MissionData;
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == lMission.m_Scene.ToString()) BattleTests.BuildArena(1); };
		MonoSingleton<CombatTransitionManager>.Instance.BeginCombat(lMission);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<CombatCamera>() != null, 20f));
		UnityEngine.Object.FindObjectOfType<CombatIntroFortrex>().OnDoorOpened();
		Run(0.5f);
		Assert.True(Program.Tap("Clay") && Program.Tap("Lance"));
		Assert.True(Program.Tap("Fight"));
		Assert.True(RunUntil(() => MonoSingleton<CombatManager>.Instance.GetKnightList().Count == 2, 10f));
		KnightController lKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		Assert.True(RunUntil(() => lKnight.IsListeningInput, 15f));
		BattleTests.EnterZone(0);
		Assert.True(RunUntil(() => MonoSingleton<CombatManager>.Instance.GetEnemyList().Count > 0, 10f));
		return lKnight;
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

	[Theory]
	[InlineData(EPower.ROLLING_FIREBALL, "RollingFireball", true)]
	[InlineData(EPower.THUNDERSHOCK, "ConfusedBehaviour", false)]
	[InlineData(EPower.CLONING, "KnightClone", false)]
	[InlineData(EPower.AVENGING_ULTRA_ARMOR, "ReceivedDamageModifierEffect", false)]
	[InlineData(EPower.DRAGON_OF_JUSTICE, "AttachToTransform", true)]	// its projectile
	[InlineData(EPower.TRACTOR_BEAM, "TractorBeamBehavior", true)]
	[InlineData(EPower.TARGET_BLASTER, "ReceivedDamageModifierEffect", false)]	// on the enemies it marks
	[InlineData(EPower.TIME_BREACH, "ParalyzedEffect", false)]
	[InlineData(EPower.TOXIC_STING, "ToxicSting", false)]	// its scorpion (its sting comes from its animation)
	public void ReadySlotCastsItsPowerInBattle(EPower aPower, string aEffect, bool aDamagesEnemies)
	{
		KnightController lKnight = BeginBattle(aPower, EPower.STRONGHOLD_OF_RESOLUTION);
		CombatPowerUI lSlot = UnityEngine.Object.FindObjectOfType<CombatPowerHUD>().PowerUI[0];
		CombatPowerUI lSecond = UnityEngine.Object.FindObjectOfType<CombatPowerHUD>().PowerUI[1];
		Assert.True(lSlot.PowerChargingState.activeSelf);
		// The knight's swings charge the slots.
		Assert.True(RunUntil(() =>
		{
			BattleTests.TapNearestEnemy();
			return lSlot.PowerReadyState.activeSelf && lSecond.PowerReadyState.activeSelf;
		}, 30f));
		// Cast on the next wave, as it comes.
		Assert.True(RunUntil(() => MonoSingleton<CombatManager>.Instance.GetEnemyList().Count(e => !e.IsDead()) >= 2, 10f));
		var lHP = MonoSingleton<CombatManager>.Instance.GetEnemyList().ToDictionary(e => e, e => e.HP);
		Assert.True(Program.Tap("Slot0"));
		Assert.NotNull(lKnight.GetComponent(PowerUtil.GetPowerData(aPower).m_PowerScriptClass));
		// The intro animation's events.
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Assert.True(lSlot.PowerActiveState.activeSelf);
		// A goblin hitting from the far end of its reach (over ~2.2 units away) gets the dragon's projectile back.
		foreach (Goblin lGoblin in lHP.Keys.OfType<Goblin>().Where(e => !e.IsDead()).Take(aPower == EPower.DRAGON_OF_JUSTICE ? 1 : 0))
		{
			lGoblin.transform.position = lKnight.transform.position + new Vector3(2.6f, 0f, 0f);
			lGoblin.transform.LookAt(lKnight.transform);
			lGoblin.SendMessage("OnMeleeHit");
		}
		Type lEffect = AssetStandIn.ResolveType(aEffect);
		Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType(lEffect) != null, 20f));
		Assert.Equal(aDamagesEnemies, RunUntil(() => lHP.Any(p => p.Key.HP < p.Value), 5f));

		// Once the first power is done, the second slot casts its power in the same battle.
		Assert.True(RunUntil(() => lSlot.PowerChargingState.activeSelf && Program.Tap("Slot1"), 20f));
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Assert.True(RunUntil(() => lSecond.PowerActiveState.activeSelf, 5f));
	}
}
