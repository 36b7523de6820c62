/*
 * Hides itself while combat is paused and shows again on resume. It subscribes in Awake and
 * unsubscribes in OnDestroy, so the manager keeps no handler pointing to a destroyed screen.
 */
using FrimaEngine;
using UnityEngine;

public class TutorialSwitchKnightPopup : UIScreen
{
    private void Awake()
    {
        MonoSingleton<CombatManager>.Instance.GamePaused += Hide;
        MonoSingleton<CombatManager>.Instance.GameResumed += Show;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MonoSingleton<CombatManager>.Instance.GamePaused -= Hide;
        MonoSingleton<CombatManager>.Instance.GameResumed -= Show;
    }

    private void Show()
    {
        this.gameObject.SetActive(true);
    }

    private void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
