/*
 * Plays a gain or loss animation with a signed amount whenever the power progression manager
 * reports energy spent or a new energy unit.
 */
using UnityEngine;
using TMPro;

public class ScanEnergyFeedback : MonoBehaviour {
    public TextMeshProUGUI m_EnergyText;
    public string m_EnergyGainTrigger;
    public string m_EnergyLossTrigger;

    private Animator m_Animator;

	// Use this for initialization
	public void Start () {
        m_Animator = GetComponent<Animator>();

        ProgressionManager.PowerProgressionManager.OnEnergySpent += HandleEnergySpent;
        ProgressionManager.PowerProgressionManager.OnNewEnergyUnit += HandleNewEnergyUnit;
    }

    /// <summary>
    /// Removes the handlers so the manager's events no longer reach this object after it is
    /// destroyed.
    /// </summary>
    public void OnDestroy() {
        ProgressionManager.PowerProgressionManager.OnEnergySpent -= HandleEnergySpent;
        ProgressionManager.PowerProgressionManager.OnNewEnergyUnit -= HandleNewEnergyUnit;
    }

    void HandleEnergySpent(float aEnergy) {
        // A spent amount of 1 shows as -1; gains show with a plus sign.
        m_EnergyText.text = "-" + aEnergy;
        m_Animator.SetTrigger(m_EnergyLossTrigger);
    }

    void HandleNewEnergyUnit(int aEnergy) {
        m_EnergyText.text = "+" + aEnergy;
        m_Animator.SetTrigger(m_EnergyGainTrigger);
    }
}
