/*
 * Button component that, while a tutorial is active, resets the current tutorial step on click if
 * the current sub-step is in StepToResetList. Awake attaches the listener only when the tutorial
 * manager exists and a tutorial is active, and otherwise disables the component. OnDestroy removes
 * that same listener.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class ResetTutorialStepButtonListener : MonoBehaviour
{
    public List<ETutorialStep> StepToResetList;
    ButtonIgloo mButton;
    UnityEngine.Events.UnityAction mButtonListener;

    void Awake()
    {
        if (MonoSingleton<TutorialManager>.IsInstantiated && MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
        {
            mButton = this.GetComponent<ButtonIgloo>();
            // Kept in a field so RemoveListener in OnDestroy receives the same delegate instance
            // that was added.
            mButtonListener = OnButtonClick;

            mButton.onClick.AddListener(mButtonListener);
        }
        else
        {
            this.enabled = false;
        }
    }
    // Use this for initialization
    void Start () 
    {
    }
	
    // Update is called once per frame
    void Update() 
    {
    }

    void OnDestroy()
    {
        if (mButton != null && mButtonListener != null)
        {
            mButton.onClick.RemoveListener(mButtonListener);
            mButtonListener = null;
            mButton = null;
        }
    }

    void OnButtonClick()
    {
        if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive)
        {
            ETutorialStep currentStep = MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep();

            if (StepToResetList.Contains(currentStep))
            {
                MonoSingleton<TutorialManager>.Instance.ResetCurrentTutorialStep(false);
            }
        }
    }
}
