using UnityEngine;
using I2.Loc;

public class SplashScreen : FrimaEngine.UIScreen
{
    public GameObject m_ButtonContainer;
    public GameObject m_SkipTutorial;
    public ImageIgloo m_SplashImage;

    private bool mCanClick = true;

    void Awake()
    {
        FrimaEngine.MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackClicked;
        FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.SplashScreen);

        ActivateButtons(false);
    }

    public void ActivateButtons(bool aActivate)
    {
        m_ButtonContainer.SetActive(aActivate);
        m_SkipTutorial.SetActive(false);
    }

    public void OnClickPlay()
    {
        Debug.Log("OnClickPlay");
        if (mCanClick)
        {

#if ENABLE_ANALYTICS
            string[] lParameters;
            FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.CreateParameterArray(2, out lParameters, true);
            FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Duration", FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.SplashScreen).ToString(), 2, ref lParameters);
            FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.EndLogEventWithParameters(AnalyticsEvent.SplashScreen, lParameters);
#endif
            mCanClick = false;
            if (FrimaEngine.MonoSingleton<TutorialManager>.Instance.StartTutorial())
            {
                gameObject.SetActive(false);
            }
            else
            {
                ScreenInfo lScreenInfo = new ScreenInfo(EScreen.MainMenu);
                FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.MainMenu, true, lScreenInfo, true, true,true);
            }
        }
    }

    public void StartWithoutTutorial()
    {
        Debug.Log("StartWithoutTutorial");
        if (mCanClick)
        {
            mCanClick = false;
            FrimaEngine.MonoSingleton<ProgressionManager>.Instance.UnlockAllCharacters();
            ScreenInfo lScreenInfo = new ScreenInfo(EScreen.MainMenu);
            FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.MainMenu, true, lScreenInfo, true, true, true);
        }
    }

    public void OnBackClicked()
    {
        if (!FrimaEngine.MonoSingleton<PopupManagerGame>.Instance.IsPopupActive())
            FrimaEngine.MonoSingleton<PopupManagerGame>.Instance.ShowConfirmationPopupBlocker(LocalizationManager.GetTermTranslation("QuitGame/Title"), LocalizationManager.GetTermTranslation("QuitGame/Desc"), OnPopupClosed);
    }

    private void OnPopupClosed()
    {
        FrimaEngine.MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;
        Application.Quit();
    }

    protected override void OnDestroy()
    {
        FrimaEngine.MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackClicked;

        FrimaEngine.AtlasData lData = m_SplashImage.m_Atlas.GetAtlasData(FrimaEngine.ResolutionManager.BestResolutionIndex);
        Resources.UnloadAsset(lData.m_Texture.target as Texture);
        
        base.OnDestroy();
    }
}
