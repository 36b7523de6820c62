using UnityEngine;
using System.Collections;
using FrimaEngine;

/// <summary>
/// The launcher scene's starter. It runs the boot chain of TestPowerStarter (the copy made to test
/// powers), first fetching the routing and the app configuration it depends on, then checks the
/// video cache and opens the title screens: the logo, then the access-code screen, whose right code
/// opens the splash screen.
/// </summary>
[FrimaManager]
public class Starter : TestPowerStarter
{
	private bool mAppConfigLoaded = false;

	protected override IEnumerator InitializeGame()
	{
		// Nothing else starts the log catcher: the run's log goes to <persistent>/Resources.
		MonoSingleton<LogCatcher>.Instance.EnableLogFile = true;

		MonoSingleton<QualityManagerNex>.Instance.SetupInitialQuality();
		MonoSingleton<UnityScreenManagerGame>.Instance.ChangeScreen(EScreen.FrimaLogo, null, false);

		MonoSingleton<Where2GoManager>.Instance.LoadWhere2GoData();
		while (!MonoSingleton<Where2GoManager>.Instance.IsAssetServerGet)
		{
			yield return null;
		}

		// The bundled config is the last fallback, so with a listener the event always comes.
		MonoSingleton<ApplicationManager>.Instance.OnAppConfigLoaded += HandleAppConfigLoaded;
		MonoSingleton<ApplicationManager>.Instance.LoadAppConfig();
		while (!mAppConfigLoaded)
		{
			yield return null;
		}

		yield return StartCoroutine(base.InitializeGame());
	}

	private void HandleAppConfigLoaded()
	{
		MonoSingleton<ApplicationManager>.Instance.OnAppConfigLoaded -= HandleAppConfigLoaded;
		MonoSingleton<CrittercismManager>.Instance.CompleteInitialization();
		MonoSingleton<AnalyticsManager>.Instance.CompleteInitialization();
		mAppConfigLoaded = true;
	}

	protected override void LaunchGame()
	{
		// The save's load has cleared the weekly reset timer: it starts from here.
		MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.UpdateNextWeeklyBossTime();
		StartCoroutine(LaunchTitleScreens());
	}

	private IEnumerator LaunchTitleScreens()
	{
		yield return StartCoroutine(MonoSingleton<VideoCachingManager>.Instance.ValidateVideoCache());

		// The cold start holds the logo as the restart does, then gives way to the access-code gate.
		yield return new WaitForSeconds(2f);
		Coroutine<UIScreen> lGate = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.KeyCodeConfirmation);
		yield return lGate.coroutine;
		(lGate.Value as KeyCodeScreen).EnableScreenInteractivity();
		yield return ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.FrimaLogo].m_Screen);
		yield return MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreenMap.Value[EScreen.GameVersion].m_Screen);
	}
}
