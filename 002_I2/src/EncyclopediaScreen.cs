/*
 * On creation, hides the current screen transition and sends the back button to the previous
 * scene. The scan button loads the ShieldScanner level, and the back handler is removed on
 * destroy.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class EncyclopediaScreen : UIScreen
{
    private void Awake()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackButtonClick;
    }

    public void OnBackButtonClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.GoToPreviousScene();
    }

    public void OnScanButtonClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ShieldScanner);
    }

    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClick;
        base.OnDestroy();
    }
}
