/*
 * Draws the scan energy bar. Each frame it scales the bar to the energy fraction, picks its color
 * sprite from thresholds, and shows the energy count and the time to the next unit. At Start it
 * places divider marks between energy units.
 */
using UnityEngine;
using System.Collections;
using TMPro;

using FrimaEngine;

public class ScanCharge: MonoBehaviour {
    public RectTransform m_ChargeBar;
    public TextMeshProUGUI m_ChargeText;
    public TextMeshProUGUI m_ChargeTimer;

    public RData m_UnitSpacer;
    public GameObject m_SpacerContainer;

    private ImageIgloo m_ChargerBarImage;

    /// <summary>
    /// Entries must stay in ascending minimum order. UpdateView keeps the last entry whose minimum
    /// the progress reaches, so 0.5 gives the yellow sprite.
    /// </summary>
    private readonly Threshold[] COLOR_THRESHOLDS = new Threshold[] { 
        new Threshold() { m_String="UiMeterRed_Ui"},
        new Threshold() { m_Minimum=0.2f, m_String="UiMeterOrange_Ui"},
        new Threshold() { m_Minimum=0.4f, m_String="UiMeterYellow_Ui"},
        new Threshold() { m_Minimum=0.6f, m_String="UiMeterGreen_Ui"},
    };

	// Use this for initialization
	public void Start () {
	    if (m_ChargeBar != null) {
            m_ChargerBarImage = m_ChargeBar.gameObject.GetComponent<ImageIgloo>();
            if (m_UnitSpacer != null && m_SpacerContainer != null) {
                StartCoroutine(GenerateSpacers());
            }
        }
	}
	
    /// <summary>
    /// The max is read before waiting on the spacer load. For a max of 5, four spacers are placed
    /// at 0.2, 0.4, 0.6 and 0.8 of the bar width, measured from the bar's left edge, and the loaded
    /// asset is released afterwards.
    /// </summary>
    private IEnumerator GenerateSpacers() {
        float scanEnergyMax = ProgressionManager.PowerProgressionManager.ScanEnergyMax;
        Rect barRect = m_ChargeBar.rect;

        Coroutine spacerLoading = m_UnitSpacer.Load();
        yield return spacerLoading;

        for (int i = 1; i < ProgressionManager.PowerProgressionManager.ScanEnergyMax; ++i) {
            var spacer = Instantiate(m_UnitSpacer.target) as GameObject;
            RectTransform spacerRect = spacer.GetComponent<RectTransform>();
            spacerRect.SetParent(m_SpacerContainer.transform, false);
            spacerRect.localPosition = new Vector3(m_ChargeBar.localPosition.x + barRect.xMin + barRect.width * (i / scanEnergyMax), spacerRect.localPosition.y, spacerRect.localPosition.z);
        }

        m_UnitSpacer.Dispose();
    }

	// Update is called once per frame
	public void Update() {
        UpdateView();
	}

    public void UpdateView() {
        float scanEnergy = ProgressionManager.PowerProgressionManager.ScanEnergy;
        float scanEnergyMax = ProgressionManager.PowerProgressionManager.ScanEnergyMax;

        if (m_ChargeBar != null) {
            float progress = scanEnergy / scanEnergyMax;
            // The bar is scaled on x only, so its pivot sets the side it shrinks toward.
            m_ChargeBar.localScale = new Vector3(progress, 1f, 1f);

            string colorThreshold = string.Empty;
            for (int i = 0; i < COLOR_THRESHOLDS.Length && progress >= COLOR_THRESHOLDS[i].m_Minimum; ++i) {
                colorThreshold = COLOR_THRESHOLDS[i].m_String;
            }

            // The sprite is only swapped when the color changes, not every frame.
            if(m_ChargerBarImage.SpriteName != colorThreshold)
                m_ChargerBarImage.ChangeSprite(colorThreshold);
        }

        if (m_ChargeText != null) {
            // Energy is floored, so 2.7 of 5 shows as 2/5.
            m_ChargeText.text = (Mathf.Floor(scanEnergy) + "/" + scanEnergyMax);
        }

        if (m_ChargeTimer != null) {
            System.TimeSpan timeLeft = ProgressionManager.PowerProgressionManager.TimeUntilNextEnergyUnit;
            // Total hours are used so times over a day keep counting up; for example, 1 h 5 min 9
            // s gives 01:05:09.
            m_ChargeTimer.text = string.Format("{0:00}:{1:00}:{2:00}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
        }
    }
}
