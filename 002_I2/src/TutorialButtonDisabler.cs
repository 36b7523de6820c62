/*
 * Button disabler that reports a button as disabled while the current tutorial step, or the
 * current single tutorial step, is in TutorialStepToDisableList, or during any step when the list
 * holds All. Outside a tutorial it reports enabled. Awake fills in a missing list, caches the All
 * check and subscribes to step completion, or turns the component off when no tutorial runs.
 * Update turns it off once neither kind of tutorial is active.
 */
using System;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TutorialButtonDisabler : ButtonDisabler
{
    public List<ETutorialStep> TutorialStepToDisableList;

    bool mDisableOnAllTutorialStep;

    public override bool IsButtonEnabled()
    {
        if (MonoSingleton<TutorialManager>.IsInstantiated)
        {
            if (MonoSingleton<TutorialManager>.Instance.IsTutorialActive || MonoSingleton<TutorialManager>.Instance.HasSingleTutorialActive)
            {
                ETutorialStep currentStep = MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep();

                // A single tutorial's step overrides the main tutorial's current sub-step.
                if (MonoSingleton<TutorialManager>.Instance.HasSingleTutorialActive)
                {
                    currentStep = MonoSingleton<TutorialManager>.Instance.CurrentSingleTutorialStep;
                }

                return !(mDisableOnAllTutorialStep || TutorialStepToDisableList.Contains(currentStep));
            }
        }

        return true;
    }

    void Awake()
    {
        if (TutorialStepToDisableList == null)
        {
            TutorialStepToDisableList = new List<ETutorialStep>();
        }

        // Cached once, so entries added to the list after Awake don't change this flag.
        mDisableOnAllTutorialStep = TutorialStepToDisableList.Contains(ETutorialStep.All);

        if ((MonoSingleton<TutorialManager>.IsInstantiated && MonoSingleton<TutorialManager>.Instance.IsTutorialActive) || MonoSingleton<TutorialManager>.Instance.HasSingleTutorialActive)
        {
            MonoSingleton<TutorialManager>.Instance.OnTutorialStepCompleted += OnTutorialStepCompleted;
        }
        else
        {
            this.enabled = false;
        }
    }

    void OnDestroy()
    {
        MonoSingleton<TutorialManager>.Instance.OnTutorialStepCompleted -= OnTutorialStepCompleted;
    }

    void Update()
    {
        if (!MonoSingleton<TutorialManager>.Instance.IsTutorialActive && !MonoSingleton<TutorialManager>.Instance.HasSingleTutorialActive)
        {
            this.enabled = false;
        }
    }

    void OnTutorialStepCompleted(ETutorialStep aTutorialStep)
    {
    }
}
