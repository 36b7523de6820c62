/*
 * Singleton that owns one DialogPopup screen and runs one dialog at a time through it.
 * LoadDialogPopup must run first: it loads the popup screen, stores it, hides it and raises
 * OnDialogReady. ShowDialog then stores two callbacks and subscribes to the popup's done and
 * display-completed events. Each handler unsubscribes itself and invokes its callback at most
 * once, and the done handler also hides the popup unless the caller asked to keep it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoSingleton<DialogManager>
{
    DialogPopup mDialogPopup;
    Action mOnDialogCompleteCallbak;
    Action mOnDialogDisplayCompleteCallbak;
    /// <summary>
    /// Guards HideDialog, so repeated hides neither hide again nor unsubscribe twice.
    /// </summary>
    bool mIsVisible;
    /// <summary>
    /// Starts true, so the popup loaded by LoadDialogPopupCoroutine is hidden at once; afterwards
    /// it holds the value passed to the last ShowDialog.
    /// </summary>
    bool mHideUponCompletion = true;

    public event Action OnDialogReady;

    protected override void Init()
    {
    }

    public void ShowDialog(List<DialogTextData> aDialogList, Action aOnDialogCompleteCallback = null, Action aOnDialogDisplayCompleteCallback = null, bool aHideUponCompletion = true, EDialogDirection aDirection = EDialogDirection.Left)
    {
        mOnDialogCompleteCallbak = aOnDialogCompleteCallback;
        mOnDialogDisplayCompleteCallbak = aOnDialogDisplayCompleteCallback;

        // Requires LoadDialogPopup to have finished, since mDialogPopup is only assigned in its
        // coroutine.
        mDialogPopup.OnDialogDone += OnDialogComplete;
        mDialogPopup.OnDialogDisplayCompleted += OnDialogDisplayComplete;
        mDialogPopup.ShowDialog(aDialogList);
        mHideUponCompletion = aHideUponCompletion;
        mIsVisible = true;
    }

    public void HideDialog()
    {
        if (mIsVisible)
        {
            mDialogPopup.HideDialog();
            mDialogPopup.OnDialogDone -= OnDialogComplete;
            mDialogPopup.OnDialogDisplayCompleted -= OnDialogDisplayComplete;
            mIsVisible = false;
        }
    }
    public bool IsVisible
    {
        get
        {
            return mIsVisible;
        }
    }

    public void LoadDialogPopup()
    {
        StartCoroutine(LoadDialogPopupCoroutine());
    }

    IEnumerator LoadDialogPopupCoroutine()
    {
        Coroutine<UIScreen> screenLoad = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Dialog].m_Screen);
        yield return screenLoad.coroutine;

        // The as cast leaves mDialogPopup null if the loaded screen is not a DialogPopup.
        mDialogPopup = screenLoad.Value as DialogPopup;
        
        if (mHideUponCompletion)
        {
            mDialogPopup.HideDialog();
        }

        if (OnDialogReady != null)
        {
            OnDialogReady();
        }
    }

    void OnDialogComplete()
    {
        mDialogPopup.OnDialogDone -= OnDialogComplete;

        // Hides the popup first if the last ShowDialog asked for it, then fires the completion callback once.
        if (mHideUponCompletion)
        {
            HideDialog();
        }
        if (mOnDialogCompleteCallbak != null)
        {
            // The field is cleared before the call, so a callback that starts a new dialog can
            // store its own callback without it being wiped afterwards.
            Action callback = mOnDialogCompleteCallbak;
            mOnDialogCompleteCallbak = null;
            callback();
        }
    }

    void OnDialogDisplayComplete()
    {
        mDialogPopup.OnDialogDisplayCompleted -= OnDialogDisplayComplete;

        if (mOnDialogDisplayCompleteCallbak != null)
        {
            // Same clear-then-call order as the completion callback, so this callback also runs at
            // most once per ShowDialog.
            Action callback = mOnDialogDisplayCompleteCallbak;
            mOnDialogDisplayCompleteCallbak = null;
            callback();
        }
    }

    public DialogPopup GetDialogPopup()
    {
        return mDialogPopup;
    }
}
