/*
 * Screen tutorial step that ends either on a successful power scan or on a click of the tutorial
 * button, then shows a different dialog for each case once the power collection screen loads. Both
 * paths go through OnScanOrBack, which drops the scan and click listeners and hides the marker and
 * dialog.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class ScanOrBackTutorialStep : ScreenTutorialStep
{
    public List<DialogTextData> mBackDialog;
    public List<DialogTextData> mScanDialog;

    bool m_HasScan;

    public override void Begin(bool aReset = false)
    {
        ProgressionManager.PowerProgressionManager.OnScanPowerSuccessfull += OnScanSuccessfull;
        base.Begin(aReset);
    }

    protected override void OnTutorialButtonClick()
    {
        OnScanOrBack();
        // Recorded after the cleanup; OnNewUILoaded reads it later to choose which dialog to show.
        m_HasScan = false;
    }

    void OnScanSuccessfull()
    {
        OnScanOrBack();
        m_HasScan = true;
    }

    void OnScanOrBack()
    {
        ProgressionManager.PowerProgressionManager.OnScanPowerSuccessfull -= OnScanSuccessfull;
        mTutorialButton.onClick.RemoveListener(mTutorialButtonListener);

        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        MonoSingleton<DialogManager>.Instance.HideDialog();
    }

    protected override void OnDialogCompleted()
    {
        // wait for the scan to start
    }

    /// <summary>
    /// Only reached when the base Begin registered screen listeners, which happens only when
    /// m_DisableScreenAndLevelListeners is false.
    /// </summary>
    protected override void OnNewUILoaded(RData aScreenData, UIScreen aScreen)
    {
        if (aScreenData == EScreenMap.Value[EScreen.PowerCollectionScreen].m_Screen)
        {
            if (m_HasScan)
            {
                // The last argument keeps the dialog visible after it ends, and completion is
                // validated right away instead of at the dialog's end.
                MonoSingleton<DialogManager>.Instance.ShowDialog(mScanDialog, OnDialogCompleted, null, false);
            }
            else
            {
                MonoSingleton<DialogManager>.Instance.ShowDialog(mBackDialog, OnDialogCompleted, null, false);

            }

            ValidateCompletion();
        }
    }
}
