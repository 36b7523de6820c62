/*
 * Sets the scan button's interactable state and charge timer every frame from the scan energy and
 * tutorial state.
 */
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;
using TMPro;

public class ScanButton : MonoBehaviour {
    public TextMeshProUGUI m_ChargeTimer;

    private Button           m_Button;
    private TutorialButtonDisabler m_ButtonDisabler;

    public void Start() {
        m_Button         = GetComponent<Button>();
        m_ButtonDisabler = GetComponent<TutorialButtonDisabler>();
    }

    public void Update() {
        UpdateView();
    }

    public void UpdateView() {
        // Do not enable the Scan button if the player has no Scans
        TutorialArrowScreen arrow = TutorialManager.Instance.GetTutorialArrow();
        // When the tutorial arrow points at this button, it is forced on and the timer hidden,
        // whatever the energy.
        if (arrow != null){
            Transform arrowTarget = arrow.GetTarget();
            if (arrowTarget != null && arrowTarget.gameObject == transform.gameObject) {
                if (m_Button   != null) m_Button.interactable = true;
                if (m_ChargeTimer != null) m_ChargeTimer.gameObject.SetActive(false);
                return;
            }
        }

        if (m_Button != null) {
            // Below one unit of energy the button is disabled and the timer shows whole minutes
            // and seconds until the next unit. For example, 125 seconds shows as 2:05 and 75
            // minutes as 75:00.
            if (ProgressionManager.PowerProgressionManager.ScanEnergy < 1.0f) {
                if(m_Button) m_Button.interactable = false;
                if (m_ChargeTimer != null){
                    m_ChargeTimer.gameObject.SetActive(true);
                    System.TimeSpan timeLeft = ProgressionManager.PowerProgressionManager.TimeUntilNextEnergyUnit;
                    m_ChargeTimer.text = string.Format("{0:0}:{1:00}", (int)timeLeft.TotalMinutes, timeLeft.Seconds);
                }
            } else {
                // With enough energy, a TutorialButtonDisabler on the same object can still keep
                // the button disabled.
                if(m_Button) m_Button.interactable = m_ButtonDisabler != null ? m_ButtonDisabler.IsButtonEnabled() : true;
                if (m_ChargeTimer != null) m_ChargeTimer.gameObject.SetActive(false);
            }
        }
    }
}
