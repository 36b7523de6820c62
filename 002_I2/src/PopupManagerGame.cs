/*
 * Shows info, confirmation and charge-attack tutorial popups through ScreenManager and tracks
 * whether a popup is up. Showing the info popup sets a flag, and the ScreenManager destroy event
 * clears it when that screen goes away. IsPopupActive combines the flag with checks for each of
 * the three screens. Init subscribes the destroy handler, and OnDestroy removes it.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;
using System;

public class PopupManagerGame : MonoSingleton<PopupManagerGame>
{
    public RData m_InfoPopup;
    public RData m_ConfirmationPopup;
    public RData m_ChargeAttackTutorialPopup;

    bool m_IsInfoPopupVisible;



    protected override void Init()
    {
        ScreenManager.OnScreenDestroyed += OnPopupDestroyed;
        m_IsInfoPopupVisible = false;
    }

    private void OnPopupDestroyed(RData aRData, UIScreen aScreen)
    {
        if (aRData == m_InfoPopup)
        {
            m_IsInfoPopupVisible = false;
        }
    }

    /// <summary>
    /// Init info is passed as an object array in a fixed order: title, description, callback, popup
    /// type, button flag. Each overload fills the start of that order.
    /// </summary>
    public void ShowInfoPopup(string aTitle, string aDescription)
    {
        ShowScreen(m_InfoPopup, new object[] { aTitle, aDescription });
    }

    public void ShowInfoPopup(string aTitle, string aDescription, Action aCallback)
    {
        ShowScreen(m_InfoPopup, new object[] { aTitle, aDescription, aCallback });
    }

    public void ShowInfoPopupBlocker(string aTitle, string aDescription)
    {
        ShowScreen(m_InfoPopup, new object[] { aTitle, aDescription, null, EPopupType.PopupTypeBlock });
    }

    public void ShowInfoPopupBlocker(string aTitle, string aDescription, bool aBtnText, Action aCallback)
    {
        ShowScreen(m_InfoPopup, new object[] { aTitle, aDescription, aCallback, EPopupType.PopupTypeBlock, aBtnText });
    }

    public void ShowChargeAttackTutorialPopup(System.Action aOnClosePopupCallback = null)
    {
        ShowScreen(m_ChargeAttackTutorialPopup, null);
        // The screen may not be found right after ShowScreen, so a coroutine attaches the
        // callback.
        StartCoroutine(WaitForChargeAttackTutorialPopupLoading(aOnClosePopupCallback));
    }

    public void ShowConfirmationPopupBlocker(string aTitle, string aDescription, Action aCallback)
    {
        ShowScreen(m_ConfirmationPopup, new object[] { aTitle, aDescription, aCallback, EPopupType.PopupTypeBlock });
    }

    System.Collections.IEnumerator WaitForChargeAttackTutorialPopupLoading(System.Action aOnClosePopupCallback)
    {
        UIScreen chargeTutorialPopup = null;
        // Polls at each end of frame until the screen is found, then subscribes the close callback
        // to it.
        while (chargeTutorialPopup == null)
        {
            chargeTutorialPopup = ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.ChargeAttackTutorialPopup].m_Screen);
            yield return new WaitForEndOfFrame();

        }
        (chargeTutorialPopup as TutorialPowerChargePopup).OnCloseButtonClick += aOnClosePopupCallback;
    }

    void ShowScreen(RData aScreen, object aInitInfo)
    {
        if (aScreen == m_InfoPopup)
        {
            m_IsInfoPopupVisible = true;
        }
        ScreenManager.Instance.ShowScreen(aScreen, aInitInfo);

    }

    /// <summary>
    /// True if the info flag is set or ScreenManager holds any of the three popup screens.
    /// </summary>
    public bool IsPopupActive()
    {
        return m_IsInfoPopupVisible ||
            ScreenManager.Instance.ContainsScreen(m_InfoPopup) ||
            ScreenManager.Instance.ContainsScreen(m_ChargeAttackTutorialPopup) ||
            ScreenManager.Instance.ContainsScreen(m_ConfirmationPopup);


    }

    private void OnDestroy()
    {
        ScreenManager.OnScreenDestroyed -= OnPopupDestroyed;
    }
}
