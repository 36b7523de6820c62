using System;
using System.Collections.Generic;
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

	/// <summary>
	/// Equips the powers in the first slots and fights the first mission, with a team at level 6 (whose enemies, at its level,
	/// outlive a power's first hit), until its enemies stand in the zone.
	/// </summary>
	static KnightController BeginBattle(params EPower[] aPowers)
	{
		for (int i = 0; i < aPowers.Length; i++) MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(i, aPowers[i]);
		MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(1000, true);
		KnightController lKnight = BattleTests.StartBattle(BattleTests.Mission("Mission01"));
		Assert.True(RunUntil(() => BattleTests.Combat.GetEnemyList().Count > 0, 10f));
		return lKnight;
	}

	/// <summary>Where a cast power's effect is found.</summary>
	public enum EffectOn { Enemy, Knight, Beside }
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

	// The knight's swings charge each slot, which is ready only once the charge they gave fills its recharge rate; tapped, it
	// casts its power (the cast animation's events), whose effect is on an enemy of the battle, on the knight or beside it, with
	// the damage it deals; once done, the second slot casts in the same battle.
	[Theory]
	[InlineData(EPower.ROLLING_FIREBALL, "RollingFireball", EffectOn.Beside, true)]	// the ball rolling beside the knight
	[InlineData(EPower.THUNDERSHOCK, "ConfusedBehaviour", EffectOn.Enemy, false)]
	[InlineData(EPower.CLONING, "KnightClone", EffectOn.Beside, false)]
	[InlineData(EPower.AVENGING_ULTRA_ARMOR, "ReceivedDamageModifierEffect", EffectOn.Knight, false)]
	[InlineData(EPower.DRAGON_OF_JUSTICE, "AttachToTransform", EffectOn.Beside, true)]	// its projectile, back at the goblin that hit from afar
	[InlineData(EPower.TRACTOR_BEAM, "TractorBeamBehavior", EffectOn.Enemy, true)]
	[InlineData(EPower.TARGET_BLASTER, "ReceivedDamageModifierEffect", EffectOn.Enemy, false)]	// on the enemies it marks
	[InlineData(EPower.TIME_BREACH, "ParalyzedEffect", EffectOn.Enemy, false)]
	[InlineData(EPower.TOXIC_STING, "PoisonEffect", EffectOn.Enemy, true)]	// on the enemy its scorpion stings
	public void ReadySlotCastsItsPowerInBattle(EPower aPower, string aEffect, EffectOn aOn, bool aDamagesEnemies)
	{
		KnightController lKnight = BeginBattle(aPower, EPower.STRONGHOLD_OF_RESOLUTION);
		CombatPowerUI[] lSlots = UnityEngine.Object.FindObjectOfType<CombatPowerHUD>().PowerUI.Take(2).ToArray();
		float[] lRates = new[] { aPower, EPower.STRONGHOLD_OF_RESOLUTION }.Select(p => PowerUtil.GetRechargeRate(PowerUtil.GetPowerData(p).RechargeRate, PowerUtil.GetPowerData(p).PowerColor)).ToArray();
		float lCharge = 0f;
		MonoSingleton<PowerActivationManager>.Instance.PowerIncrease += a => lCharge += a;
		// The knight's swings charge the slots: after each hit (and the fill's tween), a slot is ready only if their hits have filled its rate.
		float lChecked = 0f;
		Assert.True(RunUntil(() =>
		{
			BattleTests.TapNearestEnemy();
			if (lCharge == lChecked) return false;
			Run(0.5f);
			lChecked = lCharge;
			for (int i = 0; i < 2; i++) Assert.Equal(lCharge >= lRates[i], lSlots[i].PowerReadyState.activeSelf && !lSlots[i].PowerChargingState.activeSelf);
			return lSlots.All(s => s.PowerReadyState.activeSelf);
		}, 30f));
		// The knight fights on until the next wave comes; the power is cast on it.
		Assert.True(RunUntil(() =>
		{
			if (BattleTests.Combat.GetEnemyList().Count(e => !e.IsDead()) >= 2) return true;
			BattleTests.TapNearestEnemy();
			return false;
		}, 20f));
		var lHP = MonoSingleton<CombatManager>.Instance.GetEnemyList().ToDictionary(e => e, e => e.HP);
		Assert.True(Program.Tap("Slot0"));
		Assert.NotNull(lKnight.GetComponent(PowerUtil.GetPowerData(aPower).m_PowerScriptClass));
		// The intro animation's events.
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Assert.True(lSlots[0].PowerActiveState.activeSelf);
		// A goblin hitting from the far end of its reach (over ~2.2 units away) gets the dragon's projectile back.
		foreach (Goblin lGoblin in lHP.Keys.OfType<Goblin>().Where(e => !e.IsDead()).Take(aPower == EPower.DRAGON_OF_JUSTICE ? 1 : 0))
		{
			lGoblin.transform.position = lKnight.transform.position + new Vector3(2.6f, 0f, 0f);
			lGoblin.transform.LookAt(lKnight.transform);
			lGoblin.SendMessage("OnMeleeHit");
		}
		Type lEffect = AssetStandIn.ResolveType(aEffect);
		List<CharacterController> lBearers = null;
		bool lStung = false;
		Assert.True(RunUntil(() =>
		{
			// The scorpion's strike clip, once it plays, sends its sting (OnDamage) once.
			ToxicSting lSting = UnityEngine.Object.FindObjectOfType<ToxicSting>();
			if (!lStung && lSting != null && lSting.GetComponent<Animator>().GetBool("OnAttack")) { lStung = true; lSting.SendMessage("OnDamage"); }
			lBearers = aOn == EffectOn.Enemy ? lHP.Keys.Where(e => e != null && e.GetComponent(lEffect) != null).ToList() : null;
			return aOn == EffectOn.Enemy ? lBearers.Count > 0
				: aOn == EffectOn.Knight ? lKnight.GetComponent(lEffect) != null
				: UnityEngine.Object.FindObjectsOfType(lEffect).Any(o => Vector3.Distance(((Component)o).transform.position, lKnight.transform.position) < 5f);
		}, 20f));
		Assert.Equal(aPower == EPower.CLONING ? 3 : 0, BattleTests.Combat.GetDecoyList().Count);	// Cloning's three clones draw the enemies
		// Its damage lands on the enemies that bear the effect, or beside the knight where the effect is placed.
		if (aDamagesEnemies) Assert.True(RunUntil(() => lHP.Keys.Any(e => e.HP < lHP[e] && (lBearers != null ? lBearers.Contains(e) : Vector3.Distance(e.transform.position, lKnight.transform.position) < 3f)), 5f));
		else Assert.False(RunUntil(() => lHP.Keys.Any(e => e.HP < lHP[e]), 5f));

		// Once the first power is done, the second slot casts its power in the same battle.
		Assert.True(RunUntil(() => lSlots[0].PowerChargingState.activeSelf && Program.Tap("Slot1"), 20f));
		Assert.Empty(BattleTests.Combat.GetDecoyList());
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Assert.True(RunUntil(() => lSlots[1].PowerActiveState.activeSelf, 5f));

		// Cloning, charged again by the knight's swings once the second power is done, is cast again from its slot: three decoys again;
		// the HUD's Pause and Quit leave the battle while its clones are out, which ends it with none left.
		if (aPower != EPower.CLONING) return;
		Assert.True(RunUntil(() => { BattleTests.TapNearestEnemy(); return !lSlots[1].PowerActiveState.activeSelf && lSlots[0].PowerReadyState.activeSelf && Program.Tap("Slot0"); }, 30f));
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Run(1f);
		Assert.Equal(3, BattleTests.Combat.GetDecoyList().Count);
		NavigationTests.Tap("Pause", 0.5f);
		NavigationTests.Tap("Quit");
		Assert.True(RunUntil(() => MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.WorldMap, 20f));
		Assert.Empty(BattleTests.Combat.GetDecoyList());
	}

	// Cloning, charged in the boss mission's first zone, is cast from its slot as the knight enters Jestro's: Jestro, drawn by a
	// clone, throws his fireball at it (the throw clip's events), which ends on the first clone it touches.
	[Fact]
	public void JestrosFireballEndsOnAClone()
	{
		MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(0, EPower.CLONING);
		KnightController lKnight = BattleTests.StartBattle(BattleTests.Mission("Mission02"));
		BattleTests.FightZone();
		Run(1f);
		BattleTests.EnterZone(1);
		Assert.True(Program.Tap("Slot0"));
		Run(0.5f);
		lKnight.SendMessage("OnPowerActivate");
		Run(0.5f);
		lKnight.SendMessage("OnPowerHit");
		Assert.Equal(3, BattleTests.Combat.GetDecoyList().Count);
		Jestro lJestro = UnityEngine.Object.FindObjectOfType<Jestro>();
		Assert.True(RunUntil(() => lJestro.GetComponent<Animator>().GetBool("ShootProjectile"), 10f));
		JestroFireProjectile lFireball = UnityEngine.Object.FindObjectOfType<JestroFireProjectile>();
		Run(0.5f);
		lJestro.SendMessage("OnThrowProjectile");
		Run(1f);
		lJestro.SendMessage("OnThrowProjectileDone");
		Assert.False(lFireball.gameObject.activeInHierarchy);	// back in its pool
	}
}
