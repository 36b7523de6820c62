/*
 * Runs a hub screen with two tabs, news and videos, each shown as its own widget screen through
 * the screen manager. InitInfos reads the starting tab from its argument, shows that widget, and
 * turns on that tab's selected button and the other tab's plain button. The tab click handlers
 * swap the buttons and widgets after that. mCurrentHubScreen records which widget is up, so the
 * scan button hides only that one before changing level. The back button handler added in
 * InitInfos is removed in OnDestroy.
 */
using Hydra.Maths;
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;

public class HubScreen : UIScreen {

    public GameObject NewsButton;
	public GameObject NewsButtonSelected;
	public GameObject VideosButton;
	public GameObject VideosButtonSelected;

    /// <summary>
    /// Widget screen now on display. InitInfos and both tab handlers set it, and OnScanButtonClick
    /// reads it.
    /// </summary>
    private EScreen mCurrentHubScreen;

    public override void InitInfos(object a_Infos)
    {
        // a_Infos must be an object[] whose first element is an EHub, as MainMenuUI builds it. An
        // EHub value other than News or Video sets no tab and leaves mCurrentHubScreen at its
        // default.
        var infosArray = (object[])a_Infos;

        switch( (EHub)infosArray[0])
        {
            case EHub.News:
                mCurrentHubScreen = EScreen.IPHubNews;
                MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.IPHubNews);
                NewsButtonSelected.SetActive(true);
                VideosButton.SetActive(true);
                break;
            case EHub.Video:
                mCurrentHubScreen = EScreen.IPHubVideo;
                MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.IPHubVideo);
                VideosButtonSelected.SetActive(true);
                NewsButton.SetActive(true);
                break;
        }

        base.InitInfos(a_Infos);

        MonoSingleton<InputManager>.Instance.OnBackButtonPressed += OnBackButtonClick;
    }

    void Start()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
    }

    public void OnBackButtonClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.GoBack(true);

        // Both widgets are hidden whichever one is active, since either may be up when leaving.
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubNews);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubVideo);

        EndScreenAnalytics();
    }
    protected override void OnDestroy()
    {
        MonoSingleton<InputManager>.Instance.OnBackButtonPressed -= OnBackButtonClick;
        base.OnDestroy();
    }
    public void OnScanButtonClick()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(mCurrentHubScreen);
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ShieldScanner, true, null, true);
 
        EndScreenAnalytics();
    }

    private void EndScreenAnalytics()
    {

    }

    public void OnNewsButtonClick()
    {
        // Within each tab, the plain and selected buttons are kept opposite, so after a click
        // exactly one of each pair is active.
        NewsButton.SetActive(false);
        NewsButtonSelected.SetActive(true);

        VideosButton.SetActive(true);
        VideosButtonSelected.SetActive(false);

        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.IPHubNews);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubVideo);

        mCurrentHubScreen = EScreen.IPHubNews;
    }

    public void OnVideosButtonClick()
    {
        VideosButton.SetActive(false);
        VideosButtonSelected.SetActive(true);

        NewsButton.SetActive(true);
        NewsButtonSelected.SetActive(false);

        MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.IPHubVideo);
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.IPHubNews);

        mCurrentHubScreen = EScreen.IPHubVideo;
    }

}
