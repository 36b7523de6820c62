/*
 * Shows an equipment build in progress. Show binds the progression data, empties the bar and
 * starts the build sound. Update then copies the upgrade timer's progress into the bar and a
 * percent label every frame, and Hide stops the sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class KnightEquipmentBuildView : MonoBehaviour
{
    public ImageIgloo ProgressBar;
    public TMPro.TextMeshProUGUI PercentLabel;
    private bool m_BuildSFXOngoing;
    private KnightEquipmentProgressionData mProgression;

    public void Show(KnightEquipmentProgressionData aProgression)
    {
        mProgression = aProgression;
        ProgressBar.fillAmount = 0f;
        gameObject.SetActive(true);
        SetBuildSFXActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        SetBuildSFXActive(false);
    }

    public void Update()
    {
        if (mProgression != null)
        {
            // The value is truncated, so a progress of 0.999 reads as 99%.
            int percent = (int)(mProgression.UpgradeTimer.Progress * 100);
            ProgressBar.fillAmount = mProgression.UpgradeTimer.Progress;
            PercentLabel.text = percent + "%";
        }
    }


    private void SetBuildSFXActive(bool aActive)
    {
        // The flag stops the sound from being started or stopped twice in a row.
        if (aActive && !m_BuildSFXOngoing)
        {
            FrimaEngine.AudioManager.Instance.PlaySound("BuildSFX");
            m_BuildSFXOngoing = true;
        }
        else if (!aActive && m_BuildSFXOngoing)
        {
            FrimaEngine.AudioManager.Instance.StopSound("BuildSFX");
            m_BuildSFXOngoing = false;
        }
    }
}
