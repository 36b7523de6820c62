/// <summary>
/// Continue hides the shield scan help widget and clears the power progression popup flag.
/// </summary>
public class ShieldScanHelpPopup : FrimaEngine.UIScreen
{
    public void OnContinueButtonClick()
    {
        FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.ShieldScanHelpPopup);
        ProgressionManager.PowerProgressionManager.IsPopupPoppedUp = false;
    }
}
