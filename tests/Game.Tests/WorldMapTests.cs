using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using Xunit;

/// <summary>Jobs 10-12 over a world map built as its scene would hold it (scenes are not written).</summary>
public class WorldMapTests : ProgressionGameTest
{
	/// <summary>A map with the vehicle, the main camera following it and one zone gated by aRequirement.</summary>
	static WorldZone BuildMap(string aRequirement, EZone aZone)
	{
		GameObject lFortrex = new GameObject("WorldMapFortrex");
		lFortrex.SetActive(false);
		FortrexController lController = lFortrex.AddComponent<FortrexController>();
		GameObject lCamera = new GameObject("Main Camera");
		lCamera.tag = "MainCamera";
		lCamera.AddComponent<Camera>();
		lCamera.AddComponent<Animator>();
		new GameObject("AudioListener").transform.SetParent(lCamera.transform);
		lCamera.AddComponent<WorldCam>().mTarget = lFortrex.transform;

		GameObject lZoneObject = new GameObject(aZone.ToString());
		WorldZone lZone = lZoneObject.AddComponent<WorldZone>();
		ZoneRequirementSpawn lSpawn = lZoneObject.AddComponent<ZoneRequirementSpawn>();
		lSpawn.m_Requirement = new RData { m_Path = aRequirement };
		lSpawn.m_WorldZone = lZone;
		GameObject lGate = new GameObject("Gate");
		lGate.transform.SetParent(lZoneObject.transform);
		lGate.AddComponent<Animator>();
		GameObject lLights = new GameObject("FX_ZoneGate_Lights");
		lLights.AddComponent<ParticleSystem>();
		lLights.transform.SetParent(lGate.transform);
		lSpawn.m_GateZone = lGate.AddComponent<GateZone>();
		lSpawn.m_GateZone.m_LockGO = new GameObject("Lock");
		lSpawn.m_GateZone.m_KnightZone = EKnightType.None;
		lZone.m_Zone = aZone;
		lZone.m_EnterRequirements = new RData { m_Path = aRequirement };
		lZone.m_ZoneRequirement = lSpawn;

		WorldMapManager lMap = new GameObject("WorldMapManager").AddComponent<WorldMapManager>();
		lMap.m_Fortrex = lController;
		lMap.m_Zones = new List<WorldZone> { lZone };
		Run(0.5f);
		return lZone;
	}

	static ZoneRequirementScreen ShowRequirement(WorldZone aZone)
	{
		aZone.m_ZoneRequirement.ShowScreen();
		Run(0.5f);
		return (ZoneRequirementScreen)ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ZoneRequirementKnight].m_Screen);
	}

	[Fact]
	public void ZoneUnlocksWhenItsRequirementsAreMetAndIsSaved()
	{
		WorldZone lZone = BuildMap("Knightonia", EZone.Knightonia);
		ZoneProgressionManager lZones = MonoSingleton<ProgressionManager>.Instance.ZoneProgression;
		Assert.False(lZone.Unlocked);

		// Mission 1 not won yet: the unlock stays refused.
		ZoneRequirementScreen lScreen = ShowRequirement(lZone);
		Assert.False(lScreen.UnlockButton.interactable);
		Assert.True(lScreen.m_LockIcon.activeSelf);
		lScreen.OnClickBack();
		Run(0.5f);

		MissionData lMission = Load<MissionData>("Battle/Mission01");
		MonoSingleton<ProgressionManager>.Instance.CompleteMission(lMission.Id, lMission.MissionOrder);
		lScreen = ShowRequirement(lZone);
		Assert.True(lScreen.UnlockButton.interactable);
		List<EZone> lUnlocked = new List<EZone>();
		lZones.OnZoneUnlocked += lUnlocked.Add;
		lScreen.UnlockButton.onClick.Invoke();
		Run(0.5f);
		Assert.True(lZone.Unlocked);
		Assert.True(lZones.IsZoneUnlocked(EZone.Knightonia));
		Assert.Equal(new[] { EZone.Knightonia }, lUnlocked);
		Assert.False(lZone.m_ZoneRequirement.m_GateZone.m_LockGO.activeSelf);

		SaveAndReload();
		Assert.True(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Knightonia));
		Assert.False(MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(EZone.Rockland));
	}

	// Rockland needs team level 3, Clay and Lance and mission 2: each one missing refuses it.
	[Theory]
	[InlineData(249, true, true)]
	[InlineData(250, false, true)]
	[InlineData(250, true, false)]
	[InlineData(250, true, true)]
	public void ZoneRequirementsAreAllChecked(int aXp, bool aLance, bool aMission)
	{
		ZoneRequirementData lRequirement = Load<ZoneRequirementData>("Rockland");
		MonoSingleton<ProgressionManager>.Instance.AddEarnedXp(aXp, true);
		if (aLance) MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		if (aMission) MonoSingleton<ProgressionManager>.Instance.CompleteMission(Load<MissionData>("Battle/Mission02").Id, 2);
		Assert.Equal(aXp >= 250 && aLance && aMission, ZoneRequirementData.AreRequirementsFulfilled(lRequirement));
	}
}
