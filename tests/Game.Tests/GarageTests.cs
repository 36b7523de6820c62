/*
 * Checks the garage's vehicle-part flow. Blueprints go into the inventory, then the garage prefab
 * is instantiated and its manager opens the screen. Parts are upgraded through their panels'
 * buttons, and the timers run out. Each part is then placed by moving the mouse to the vehicle
 * anchor's screen point and touching it. The helpers share state only through the GarageManager
 * singleton and the GarageScreen found in the scene, so BuildShownVehicle needs a shown screen
 * with enough blueprints already given.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The garage's vehicle parts, upgraded with blueprints on a timer, then built onto the vehicle.</summary>
public class GarageTests : ProgressionGameTest
{
	/// <summary>
	/// Looked up on each access, so after a reload or a revisit it finds the screen now in the
	/// scene, or null while none exists.
	/// </summary>
	static GarageScreen Screen { get { return UnityEngine.Object.FindObjectOfType<GarageScreen>(); } }

	/// <summary>
	/// Indexes 0 to 2 match the panels in m_PanelPart: Part(1) is the second part, paid with
	/// ClayVehiclePart2 blueprints.
	/// </summary>
	static VehiculePartProgression Part(int aIndex)
	{
		return ProgressionManager.GarageProgressionManager.GetVehiculeProgressionByKnight(EKnightType.Clay).m_Parts[aIndex];
	}

	/// <summary>
	/// A hidden button counts as refused; the &amp;&amp; stops Press from being called on it.
	/// </summary>
	static bool Press(GameObject aButton)
	{
		return aButton.activeInHierarchy && aButton.GetComponent<Button>().Press();
	}

	/// <summary>The garage scene's objects, as the level holds them; GarageManager opens its screen.</summary>
	static void OpenGarage(int aBlueprintsPerPart)
	{
		// Blueprint paths number the parts 1 to 3, while panels and m_Parts index them 0 to 2.
		for (int i = 1; i <= 3; i++)
		{
			Blueprint lBlueprint = Load<Blueprint>("Blueprints/ClayVehiclePart" + i);
			for (int n = 0; n < aBlueprintsPerPart; n++) MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(lBlueprint, EEconomyEventLocation.LoadSaveGame);
		}
		UnityEngine.Object.Instantiate(Resources.Load("Garage/Garage"));
		// Waits for both the screen and the current vehicle, which the manager sets up over
		// several frames.
		Assert.True(RunUntil(() => Screen != null && MonoSingleton<GarageManager>.Instance.CurrentVehicule != null, 5f));
	}

	/// <summary>The garage scene's objects, put there when its level loads.</summary>
	internal static void BuildGarageOnLoad()
	{
		// The handler stays subscribed, so every later load of the Garage level instantiates the
		// prefab again.
		PlayerLoopStandIn.LevelLoaded += aLevel => { if (aLevel == "Garage") UnityEngine.Object.Instantiate(Resources.Load("Garage/Garage")); };
	}

	/// <summary>The player upgrades the shown vehicle's three parts, then builds each one: drags it onto the vehicle and taps it there.</summary>
	internal static void BuildShownVehicle()
	{
		// Takes the knight from the shown vehicle rather than assuming Clay.
		EKnightType lKnight = MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType;
		List<VehiculePartProgression> lParts = ProgressionManager.GarageProgressionManager.GetVehiculeProgressionByKnight(lKnight).m_Parts;
		for (int i = 0; i < 3; i++) Assert.True(Press(Screen.m_PanelPart[i].m_ButtonUpgrade));
		// Parts count as built once their timers end, yet the vehicle is not built until each part
		// is placed.
		Assert.True(RunUntil(() => lParts.TrueForAll(p => p.IsBuilded), 5f));
		Assert.False(MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(lKnight));

		for (int i = 0; i < 3; i++)
		{
			Assert.True(Press(Screen.m_PanelPart[i].m_ButtonBuild));
			Run(1.5f);
			GarageManager lGarage = MonoSingleton<GarageManager>.Instance;
			// The anchor's world position projected through the garage camera gives the screen
			// point where the part must be dropped.
			Vector3 lOnVehicle = lGarage.MainCamera.WorldToScreenPoint(lGarage.m_VehiculeAnchor.transform.position);
			InputStandIn.SetMousePosition(lOnVehicle);
			Run(0.1f);
			// The following part must sit in position before the touch places it.
			Assert.True(UnityEngine.Object.FindObjectOfType<VehiculeBuildFollowMouse>().IsInPosition);
			InputStandIn.Touch(lOnVehicle);
			Run(0.1f);
			Assert.True(lParts[i].IsPlacedOnVehicule);
			// Placing a part hides the screen for a while; the next part's Build button is pressed
			// only once it is back.
			Assert.True(RunUntil(() => Screen != null, 6f));
			Run(0.1f);
		}
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(lKnight));
	}

	[Fact]
	public void PartsUpgradedWithBlueprintsThenBuiltMakeTheVehicleBuiltAndSaved()
	{
		OpenGarage(5);
		BuildShownVehicle();
		Assert.Equal(1, Part(2).CurrentLevel);
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(EKnightType.Clay));
		Assert.True(Screen.m_PanelPart[0].m_CompletedVisual.activeSelf);
		// A tap on the built vehicle opens its interaction view, where a tap plays its animation.
		GarageManager lManager = MonoSingleton<GarageManager>.Instance;
		InputStandIn.Touch(lManager.MainCamera.WorldToScreenPoint(lManager.m_VehiculeAnchor.transform.position));
		Assert.True(RunUntil(() => lManager.IsInInteractionMode() && UnityEngine.Object.FindObjectOfType<GarageInteractionScreen>() != null, 5f));
		Run(2f);
		InputStandIn.Touch(lManager.MainCamera.WorldToScreenPoint(lManager.m_VehiculeAnchor.transform.position));
		Run(0.1f);
		Assert.True(lManager.CurrentVehicule.GetComponentInChildren<Animator>().GetBool("Interact"));
		SaveAndReload();
		Assert.True(MonoSingleton<ProgressionManager>.Instance.IsVehicleBuilt(EKnightType.Clay));
	}

	[Theory]
	[InlineData(4, false)]
	[InlineData(5, true)]
	public void UpgradeNeedsTheFullBlueprintCountAndStartsThePartsTimer(int aBlueprints, bool aAccepted)
	{
		OpenGarage(aBlueprints);
		VehiculePartPanel lPanel = Screen.m_PanelPart[1];

		// With 4 blueprints the button is not interactable and Press fails; with 5 the upgrade
		// takes blueprints, so the count falls below aBlueprints.
		Assert.Equal(aAccepted, lPanel.m_ButtonUpgrade.GetComponent<Button>().interactable);
		Assert.Equal(aAccepted, Press(lPanel.m_ButtonUpgrade));
		Assert.Equal(aAccepted, MonoSingleton<InventoryManager>.Instance.GetBlueprintCountForVehiculeSlot(EKnightType.Clay, EBlueprintVehiclePartType.VehiclePart2) < aBlueprints);
		Assert.Equal(aAccepted, Part(1).UpgradeTimer.Ongoing);
		Assert.Equal(aAccepted, lPanel.m_MeterBuildUp.activeSelf);
		// A 2-second timer: the part is not built after 1 second of frames but is built within the
		// next 3.
		Assert.Equal(aAccepted ? 2 : 0, Part(1).UpgradeTimer.Duration.TotalSeconds);
		Run(1f);
		Assert.False(Part(1).IsBuilded);
		Assert.Equal(aAccepted, RunUntil(() => Part(1).IsBuilded, 3f));
		Assert.Equal(aAccepted, lPanel.m_ButtonBuild.activeSelf);
		Assert.False(Part(1).IsPlacedOnVehicule);
	}

	[Fact]
	public void PartTimerKeepsRunningThroughTheSaveAndIsSettledWhenTheGarageShowsItAgain()
	{
		// Lance's vehicle is listed beside Clay's: Next browses to it, and again back to Clay's.
		MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Lance);
		OpenGarage(5);
		Assert.True(Press(Screen.m_PanelPart[0].m_ButtonUpgrade));
		SaveAndReload();
		Assert.True(Part(0).UpgradeTimer.Ongoing);
		Assert.False(Part(0).IsBuilded);

		// Real time passes the 2-second timer without running frames. Browsing to Lance and back
		// makes the garage show Clay's vehicle again, and that is when the part is found built.
		Thread.Sleep(2100);
		Assert.True(Screen.m_NextVehicle.Press());
		Assert.Equal(EKnightType.Lance, MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType);
		Assert.True(Screen.m_NextVehicle.Press());
		Assert.Equal(EKnightType.Clay, MonoSingleton<GarageManager>.Instance.CurrentVehiculeData.KnightType);

		Assert.True(Part(0).IsBuilded);
		Assert.True(Screen.m_PanelPart[0].m_ButtonBuild.activeSelf);
		Assert.False(Screen.m_PanelPart[0].m_ButtonUpgrade.activeSelf);
	}

	// The garage entered twice from the main menu has one manager each time, whose screen takes an upgrade.
	[Fact]
	public void SecondVisitToTheGarageHasOneManager()
	{
		BuildGarageOnLoad();
		WorldMapTests.OpenMainMenu();
		for (int i = 0; i < 2; i++)
		{
			NavigationTests.Tap("FortrexButton");
			NavigationTests.Tap("Garage");
			Assert.True(RunUntil(() => Screen != null && MonoSingleton<GarageManager>.Instance.CurrentVehicule != null, 5f));
			// Each visit must leave a single GarageManager, not one more per level load.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<GarageManager>());
			Assert.True(Screen.m_BackButton.Press());
			Assert.True(RunUntil(() => MonoSingleton<UnityScreenManagerGame>.Instance.CurrentLevel == EScene.MainMenu && UnityEngine.Object.FindObjectOfType<MainMenuUI>() != null, 5f));
		}
		// Five blueprints, the count the upgrade theory shows is accepted.
		for (int n = 0; n < 5; n++) MonoSingleton<InventoryManager>.Instance.AddBlueprintToInventory(Load<Blueprint>("Blueprints/ClayVehiclePart1"), EEconomyEventLocation.LoadSaveGame);
		NavigationTests.Tap("FortrexButton");
		NavigationTests.Tap("Garage");
		Assert.True(RunUntil(() => Screen != null && MonoSingleton<GarageManager>.Instance.CurrentVehicule != null, 5f));
		Assert.True(Press(Screen.m_PanelPart[0].m_ButtonUpgrade));
		Assert.True(Part(0).UpgradeTimer.Ongoing);
	}
}
