using UnityEngine;

/// <summary>
/// Cheat panel for power unlocks, scan energy and the debug power-charging flag.
/// </summary>
public class PowerCheatsPanel : CheatSectionPanel {
	
	/// <summary>
	/// Unlocks all available powers.
	/// </summary>
	public void UnlockAllAvailablePowers() {
		UnlockAllBasicPowers();
		UnlockAllUltimatePowers();
	}

	/// <summary>
	/// Unlocks all basic powers.
	/// </summary>
	public void UnlockAllBasicPowers() {
		// Each basic power is unlocked by its PowerID alone; nothing else about the power is
		// changed.
		foreach(PowerData power in PowerUtil.GetBasicPower()) {
			ProgressionManager.PowerProgressionManager.UnlockPower(power.PowerID);
		}
	}
	
	/// <summary>
	/// Unlocks all ultimate powers.
	/// </summary>
	public void UnlockAllUltimatePowers() {
	}

	/// <summary>
	/// Fakes the power scanning.
	/// </summary>
	public void FakePowerScanning() {
		ProgressionManager.PowerProgressionManager.ScanPower(EPower.CLONING);
	}
	
	/// <summary>
	/// Maxes the nexocharge.
	/// </summary>
	public void MaxNexocharge() {
		// Sets scan energy to exactly ScanEnergyMax, the top of its range.
		ProgressionManager.PowerProgressionManager.ScanEnergy = ProgressionManager.PowerProgressionManager.ScanEnergyMax;
	}

	/// <summary>
	/// Activates the power charging button.
	/// </summary>
	public void ActivatePowerChargingButton() {
		// The flag stays set until DeactivatePowerChargingButton clears it.
		ProgressionManager.PowerProgressionManager.m_DebugPowerButtonActivate = true;
	}

	/// <summary>
	/// Deactivates the power charging button.
	/// </summary>
	public void DeactivatePowerChargingButton() {
		ProgressionManager.PowerProgressionManager.m_DebugPowerButtonActivate = false;
	}
}
