/*
 * Decides whether asset bundles are used and pings the bundle server. When the installed bundle
 * version is older than the server's, or the language changes, it drives ResourcesLoader through a
 * data update, an update check and a download behind the preloader screen. CheckAssetBundleUpdate
 * is the entry coroutine: it awaits ConnectToAssetBundleServer, then DownloadAssetBundle, which
 * gets its settings from CreateAssetBundleConfiguration. Loader errors arrive through a static
 * event during a download; they are queued, and Update shows them one popup at a time. Callers
 * read m_HasAssetBundleError and m_IsConnectedToAssetBundleServer after these coroutines finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FrimaEngine;
using I2.Loc;

/// <summary>
/// Handle assetbundle initialisation, make sure everything is loaded before opening.
/// </summary>
public class AssetBundleManager : MonoSingleton<AssetBundleManager> {

    /// <summary>
    /// Selects whether bundles are used at all and where they are fetched from; Init resets it to
    /// DefaultReleaseSettings, so other values apply only if set again after Init.
    /// </summary>
    public enum AssetBundleManagerMode
    {
        ForcedOff, // Overrides if game is using Asset bundle or not
        DefaultReleaseSettings, // Overrides Headers below and use server defined in Where2GoManager
        DebugUsingLocalPath, // Use assets locally copied to path defined by LOCAL_PATH_FORMAT constant
        DebugUsingServerPath // Test your assetbundles on the server selected below
    }

    /// <summary>
    /// Chooses the URL root used by both the ping and the bundle settings: one member reads it from
    /// Where2GoManager, the other uses the fixed development root.
    /// </summary>
    public enum AssetBundleServer
    {
        Akamai, // Server is set from Where2GoManager
        Igloo // Development bundle server
    }

    public const string CONFIG_PATH = "Assets/_iGloo/Shared/Editor/AssetBundle/AssetBundleConfig.asset";
    private const string IGLOO_SERVER_PATH_ROOT = "http://bundles-dev.example/devbundles/GameBundle";
    private const string AKAMAI_SUBFOLDER = "/AssetBundles";
    private const string FILE_TO_PING = "/FileToPing.txt";
    private const string ASSET_BUNDLE_ROOT_FORMAT = "{0}/V{1}/";
    /// <summary>
    /// The {0} slot receives Application.dataPath and {1} the server version, so the path points to
    /// a folder next to the project's Assets folder.
    /// </summary>
    private const string LOCAL_PATH_FORMAT = "file:///{0}/../ExportedAssetsBundle/V{1}/"; // Format for (LocalPath) , Set the Asset bundle path you copied your asset to

    private const string CURRENT_BUILD_TARGET = "Android";
    
    /// <summary>
    /// Supplies the retina value and, in DownloadAssetBundle, the list of bundle patterns handed to
    /// CheckForUpdates.
    /// </summary>
    public AssetBundleRegex m_AssetBundleRegex;
    public LocalizationID m_PreloadingAssetBundleText;


    /// <summary>
    /// Only kept as set in the inspector while m_OverrideServerAssetBundleVersion is true;
    /// otherwise the AssetBundleServerVersion getter overwrites it from the application config on
    /// each read.
    /// </summary>
    [SerializeField]
    private int m_AssetBundleServerVersion = 1;

    /// <summary>
    /// Result of the last ConnectToAssetBundleServer run; it is reset to false at the start of each
    /// run, so it is only meaningful after that coroutine finishes.
    /// </summary>
    [HideInInspector]
    public bool m_IsConnectedToAssetBundleServer;

    /// <summary>
    /// Cleared at the start of CheckAssetBundleUpdate and set by any failure path, including errors
    /// raised by ResourcesLoader during a download.
    /// </summary>
    [HideInInspector]
    public bool m_HasAssetBundleError;


    // Debuging fields, Uncessary for release
    [SerializeField]
    [Header("----Set These For Editor Debuging Only----")]
    private AssetBundleManagerMode m_AssetBundleManagerMode;

    [SerializeField]
    private AssetBundleServer m_AssetBundleServerToUse;

    [SerializeField]
    private bool m_OverrideMinimumAssetBundleVersion = false;

    [SerializeField]
    private int m_MinimumBundleVersion = 0;


    // Set These When Using Igloo or Debug server
    [SerializeField]
    [Header("----Need to Override when using Igloo server or testing local----")]
    private bool m_OverrideServerAssetBundleVersion = false;





    /// <summary>
    /// Set in CheckAssetBundleUpdate before DownloadAssetBundle runs; DownloadAssetBundle reports
    /// progress to it and expects it to be assigned.
    /// </summary>
    private PreloaderScreen m_PreloaderScreen;


    /// <summary>
    /// Error popups waiting to be shown; HandleOnAssetBundleLoadError appends and Update removes
    /// from the front, so errors are shown in the order they arrived.
    /// </summary>
    private List<ErrorPopupInfo> m_ErrorPopupInfoList = new List<ErrorPopupInfo>();
    /// <summary>
    /// True while one queued popup is on screen; it is cleared only by the popup's close callback,
    /// which keeps popups from stacking.
    /// </summary>
    private bool m_ErrorPopupActive = false;




    private struct ErrorPopupInfo
    {
        public string m_Title;
        public string m_Description;
    }

    /// <summary>
    /// Used for debuging purpose only, let us to set the number.
    /// </summary>
    private int AssetBundleServerVersion
    {
        get
        {
            // Reading this property has a side effect: without the override it copies the config
            // value into the serialized field, so later reads of the field see the config value.
            if (!m_OverrideServerAssetBundleVersion)
            {
                m_AssetBundleServerVersion = MonoSingleton<ApplicationManager>.Instance.ApplicationConfig.m_AssetBundleServerVersion;
            }
            return m_AssetBundleServerVersion;
        }
    }

    private AssetBundleManagerMode GetAssetBundleManagerMode
    {
        get
        {
            return m_AssetBundleManagerMode;
        }
    }


    private AssetBundleServer GetAssetBundleServer
    {
        get
        {
            return m_AssetBundleServerToUse;
        }
    }

    /// <summary>
    /// Gets a value indicating whether asset bundle is active.
    /// </summary>
    /// <value><c>true</c> if asset bundle active; otherwise, <c>false</c>.</value>
    public bool AssetBundleActive
    {
        get
        {
            switch (GetAssetBundleManagerMode)
            {
                case AssetBundleManagerMode.DebugUsingLocalPath:
                case AssetBundleManagerMode.DebugUsingServerPath:
                    {
                        return true;
                    }
                case AssetBundleManagerMode.ForcedOff:
                    {
                        return false;
                    }
                case AssetBundleManagerMode.DefaultReleaseSettings:
                    {
                        // Init always sets this mode, so at runtime bundles are active unless the
                        // mode is changed afterwards.
                        return true; // default in releases builds always use asset bundles.
                    }
                default:
                    {
                        Debug.Log("AssetBundleManager :: AssetBundleActive Default Case Triggered : This Shouldn't Happen!");
                        return false;
                    }
            }
        }
    }

    public string CurrentRetinaValue
    {
        get
        {
            return m_AssetBundleRegex.CurrentRetinaValue;
        }
    }

    private string AssetBundleServerPathRoot
    {
        get
        {
            switch (GetAssetBundleServer)
            {
                case AssetBundleServer.Akamai:
                    {
                        // Same root as the ping URL in ConnectToAssetBundleServer, without the
                        // ping file, so a successful ping checks the server the bundles are then
                        // read from.
                        return MonoSingleton<Where2GoManager>.Instance.AssetServerURL + AKAMAI_SUBFOLDER;
                    }
                case AssetBundleServer.Igloo:
                    {
                        return IGLOO_SERVER_PATH_ROOT;
                    }
                default:
                    {
                        Debug.Log("AssetBundleManager :: AssetBundleServerPathRoot Default Case Triggered : This Shouldn't Happen!");
                        // An empty root would give a bundle root of just "/V{n}/" in
                        // CreateAssetBundleConfiguration.
                        return string.Empty;
                    }
            }
        }
    }

    protected override void Init()
    {

        // These assignments overwrite whatever the inspector held, so the debug modes and
        // overrides have no effect unless changed after Init.
        m_AssetBundleManagerMode = AssetBundleManagerMode.DefaultReleaseSettings;
        m_AssetBundleServerToUse = AssetBundleServer.Akamai;
        m_OverrideMinimumAssetBundleVersion = false;
        m_OverrideServerAssetBundleVersion = false;

        // The override flag was just set to false, so the minimum version is always taken from
        // ApplicationManager here.
        if (!m_OverrideMinimumAssetBundleVersion)
        {
            m_MinimumBundleVersion = ApplicationManager.Instance.MinimumAssetBundleVersion;
        }
    }

    /// <summary>
    /// Leaves m_HasAssetBundleError set if the update cannot give a usable bundle; with
    /// aChangeLanguage true, a download runs even when the versions already match.
    /// </summary>
    public IEnumerator CheckAssetBundleUpdate(bool aChangeLanguage = false)
    {
        Debug.Log("AssetBundleManager :: CheckAssetBundleUpdate() AssetBundles are " + AssetBundleActive + " :: " + GetAssetBundleManagerMode.ToString());
        m_HasAssetBundleError = false;

        if (AssetBundleActive)
        {
            // The local config must be loaded before AssetBundleVersion is read below and shown in
            // the overlay.
            ResourcesLoader.Instance.LoadConfig();

            // Update UI of current version
            ApplyAssetBundleVersionToGameOverlay();

            // Waits for the ping so the connected flag is set before it is tested.
            yield return StartCoroutine(ConnectToAssetBundleServer());

            Debug.Log("AssetBundleManager :: CheckAssetBundleUpdate() m_IsConnectedToAssetBundleServer "
                + m_IsConnectedToAssetBundleServer + " ResourcesLoader.Instance.AssetBundleVersion: "
                + ResourcesLoader.Instance.AssetBundleVersion + " AssetBundleServerVersion: " + AssetBundleServerVersion);

            if (m_IsConnectedToAssetBundleServer)
            {

                // For example, with local version 3 and server version 4 the download runs; with
                // both at 4 it runs only on a language change.
                if (ResourcesLoader.Instance.AssetBundleVersion < AssetBundleServerVersion || aChangeLanguage)
                {
                    // Opening and startpreloader is invisible.
                    Coroutine<UIScreen> co = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
                    yield return co;

                    // If the screen returned is not a PreloaderScreen, this is null and the calls
                    // below fail.
                    m_PreloaderScreen = co.Value as PreloaderScreen;


                    m_PreloaderScreen.StartPreLoader(m_PreloadingAssetBundleText.Text, true, aChangeLanguage);


                    yield return StartCoroutine(DownloadAssetBundle());

                    ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
                    // Skips the offline check below, since DownloadAssetBundle ends with its own
                    // minimum-version check.
                    yield break;
                }
            }

            // Reached when offline or already up to date; a local version of 0 or less means
            // nothing is installed, and being below the minimum blocks use too.
            if (ResourcesLoader.Instance.AssetBundleVersion <= 0 || ResourcesLoader.Instance.AssetBundleVersion < m_MinimumBundleVersion)
            {
                string popupTitle = LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Title");
                // Each failure path passes its own number into the same description format: 0
                // here, 1 after a download, 2 for loader errors.
                string popupDesc = string.Format(LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Desc"), 0);

                PopupManagerGame.Instance.ShowInfoPopup(popupTitle, popupDesc);

                Debug.LogError(("AssetBundleManager :: NO_ASSETBUNDLE_INSTALLED_AND_OFFLINE"));
                m_HasAssetBundleError = true;

                yield break;
            }
        }
    }

    public IEnumerator ConnectToAssetBundleServer()
    {
        Debug.Log("AssetBundleManager :: ConnectToAssetBundleServer start");
        m_IsConnectedToAssetBundleServer = false;

        // The local-path mode reads bundles from disk, so it counts as connected without any
        // network request.
        if (GetAssetBundleManagerMode == AssetBundleManagerMode.DebugUsingLocalPath)
        {
            m_IsConnectedToAssetBundleServer = true;

            Debug.Log("AssetBundleManager :: ConnectToAssetBundleServer isConnected true. DebugUsingLocalPath");

            yield break;
        }

        WWW pingRequest;

        if (GetAssetBundleServer == AssetBundleServer.Akamai)
        {
            // The cache invalidation parameter is appended so the ping goes to the server instead
            // of returning a cached copy.
            pingRequest = new WWW(MonoSingleton<Where2GoManager>.Instance.AssetServerURL + AKAMAI_SUBFOLDER + FILE_TO_PING + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam);
        }
        else
        {
            pingRequest = new WWW(IGLOO_SERVER_PATH_ROOT + FILE_TO_PING + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam);
        }
        
        // ApplicationManager performs the wait and decides success; this method only reads its
        // verdict.
        yield return StartCoroutine(ApplicationManager.Instance.AsyncPing(pingRequest));

        m_IsConnectedToAssetBundleServer = ApplicationManager.Instance.AsyncPingSucceeded(pingRequest);
        Debug.Log("AssetBundleManager :: ConnectToAssetBundleServer isConnected " + m_IsConnectedToAssetBundleServer + ". To server: " + pingRequest.url);

        // Disposed only after the URL has been logged, because the log reads pingRequest.url.
        pingRequest.Dispose();
    }


    /// <summary>
    /// Runs four loader steps in order: data update, update check, optional bundle download, then a
    /// version check. The preloader bar advances in fixed steps of 0.2.
    /// </summary>
    private IEnumerator DownloadAssetBundle()
    {
        Debug.Log("AssetBundleManager :: DownloadAssetBundle Start " + DateTime.UtcNow);
        // The error handler is subscribed only for the length of the download and removed after
        // UpdateAllBundle, so loader errors outside this window are not queued.
        ResourcesLoader.OnAssetBundleError += HandleOnAssetBundleLoadError;
        ResourcesLoader.OnCheckForUpdatesDone += OnUpdateAssetBundleDone;

        AssetBundleSettings settings = CreateAssetBundleConfiguration();
        Debug.Log("AssetBundleManager :: CreateAssetBundleConfiguration Done " + DateTime.UtcNow);
        m_PreloaderScreen.UpdateProgressionData(0.2f);

        yield return ResourcesLoader.Instance.UpdateRData(settings);
        Debug.Log("AssetBundleManager :: UpdateRData Done " + DateTime.UtcNow);
        m_PreloaderScreen.UpdateProgressionData(0.4f);

        // The bundle patterns are added after UpdateRData and before CheckForUpdates, so only the
        // update check receives them.
        settings.m_IncludedAssetbundles = m_AssetBundleRegex.GetAllAssetBundleRegex();
        Debug.Log("AssetBundleManager :: CheckForUpdates Start " + DateTime.UtcNow);

        yield return ResourcesLoader.Instance.CheckForUpdates(settings);
        Debug.Log("AssetBundleManager :: CheckForUpdates Done " + DateTime.UtcNow);
        m_PreloaderScreen.UpdateProgressionData(0.6f);

        Debug.Log("AssetBundleManager :: UpdateSize: " + ResourcesLoader.Instance.UpdateSize + " " + DateTime.UtcNow);
        // UpdateSize of zero means nothing needs fetching, so the download step is skipped.
        if (ResourcesLoader.Instance.UpdateSize > 0)
        {
            Debug.Log("AssetBundleManager :: UpdateAllBundle Start " + DateTime.UtcNow);

            yield return ResourcesLoader.Instance.UpdateAllBundle();
            Debug.Log("AssetBundleManager :: UpdateAllBundle Done " + DateTime.UtcNow);
        }

        m_PreloaderScreen.UpdateProgressionData(0.8f);
        m_PreloaderScreen.UpdateProgressionData(1f);

        ResourcesLoader.OnAssetBundleError -= HandleOnAssetBundleLoadError;

        Debug.Log("AssetBundleManager :: DownloadAssetBundle Completed " + DateTime.UtcNow);


        // Even after a download, a version still below the minimum counts as a failure.
        if (ResourcesLoader.Instance.AssetBundleVersion < m_MinimumBundleVersion)
        {
            string popupTitle = LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Title");
            string popupDesc = string.Format(LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Desc"), 1);

            PopupManagerGame.Instance.ShowInfoPopup(popupTitle, popupDesc);

            m_HasAssetBundleError = true;
        }

        // Refreshes the overlay so it shows the version just installed, not the one shown before
        // the download.
        ApplyAssetBundleVersionToGameOverlay();
    }

    private void OnUpdateAssetBundleDone()
    {
        Debug.Log("AssetBundleManager :: OnUpdateAssetBundleDone");
    }

    /// <summary>
    /// Builds a fresh settings object for each download. The bundle index file name always uses the
    /// fixed build target.
    /// </summary>
    private AssetBundleSettings CreateAssetBundleConfiguration()
    {
        AssetBundleSettings config = ScriptableObject.CreateInstance<AssetBundleSettings>();
        config.m_AssetsBundleName = string.Format("AssetsBundle-{0}.bytes", CURRENT_BUILD_TARGET);

        if (GetAssetBundleManagerMode == AssetBundleManagerMode.DebugUsingLocalPath)
        {
            config.m_AssetsBundleRoot = string.Format(LOCAL_PATH_FORMAT, Application.dataPath, AssetBundleServerVersion);
        }
        else
        {
            // For example, a root of "R/AssetBundles" and server version 3 give
            // "R/AssetBundles/V3/".
            config.m_AssetsBundleRoot = string.Format(ASSET_BUNDLE_ROOT_FORMAT, AssetBundleServerPathRoot,
                AssetBundleServerVersion);
        }

        Debug.Log("AssetBundleManager :: CreateAssetBundleConfiguration m_AssetsBundleName: "
            + config.m_AssetsBundleName + " m_AssetsBundleRoot: " + config.m_AssetsBundleRoot);

        return config;
    }

    /// <summary>
    /// arg1 is the error kind, arg2 the file and arg3 the error text, going by how they are joined
    /// into the logged message.
    /// </summary>
    private void HandleOnAssetBundleLoadError(ResourcesLoader.AssetBundleError arg1, string arg2, string arg3)
    {
        string error = arg1 + " on file : " + arg2 + ", error : " + arg3;

        ErrorPopupInfo errorPopupInfo;
        errorPopupInfo = new ErrorPopupInfo();

        // Running out of storage gets its own title and text; every other error kind uses the
        // generic update-failure text.
        if (arg1 == ResourcesLoader.AssetBundleError.NotEnoughSpace)
        {
            errorPopupInfo.m_Title = LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Title");
            errorPopupInfo.m_Description = string.Format(LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Desc"),7);
        }
        else
        {
            errorPopupInfo.m_Title = LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Title");
            errorPopupInfo.m_Description = string.Format(LocalizationManager.GetTermTranslation("Error/AssetBundleUpdate/Desc"),2);

        }

        // The raw error details are appended to the localized description, so the popup shows
        // both.
        errorPopupInfo.m_Description = errorPopupInfo.m_Description + "   " + error;

        // Only queued here; Update shows it on a later frame.
        m_ErrorPopupInfoList.Add(errorPopupInfo);

        Debug.LogError("AssetBundleManager :: HandleOnAssetBundleLoadError : " + error);
        m_HasAssetBundleError = true;
    }

    /// <summary>
    /// Shows at most one queued popup at a time and takes the next only after OnErrorPopupClosed
    /// clears the flag.
    /// </summary>
    private void Update()
    {
        if (!m_ErrorPopupActive && m_ErrorPopupInfoList.Count > 0)
        {
            m_ErrorPopupActive = true;

            PopupManagerGame.Instance.ShowInfoPopup(m_ErrorPopupInfoList[0].m_Title, m_ErrorPopupInfoList[0].m_Description, OnErrorPopupClosed);
            m_ErrorPopupInfoList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Passed as the popup's close callback; clearing the flag lets the next Update show the next
    /// queued error.
    /// </summary>
    private void OnErrorPopupClosed()
    {
        m_ErrorPopupActive = false;
    }

    /// <summary>
    /// Yields the loader's request so the caller's coroutine resumes once the bundle has loaded; a
    /// missing bundle only logs a warning and the coroutine ends at once.
    /// </summary>
    public IEnumerator OpenBundle(string aBundleKey)
    {
        if (AssetBundleActive)
        {
            if (ResourcesLoader.Instance.IsBundleAvailable(aBundleKey))
            {
                Debug.Log("OpenBundle: " + aBundleKey);
                WWW assetBundle = ResourcesLoader.Instance.OpenBundle(aBundleKey);
                yield return assetBundle;
            }
            else
            {
                Debug.LogWarning("OpenBundle dont exist: " + aBundleKey);
            }
        }
    }

    /// <summary>
    /// Does nothing when bundles are inactive, matching OpenBundle, so calls can be paired without
    /// checking the mode.
    /// </summary>
    public void CloseBundle(string aBundleKey)
    {
        if (AssetBundleActive)
        {
            Debug.Log("CloseBundle: " + aBundleKey);
            ResourcesLoader.Instance.CloseBundle(aBundleKey);
        }
    }

    /// <summary>
    /// Only updates the overlay if that screen is already registered with ScreenManager; otherwise
    /// the version is not shown.
    /// </summary>
    private void ApplyAssetBundleVersionToGameOverlay()
    {
        if (ScreenManager.Instance.ContainsScreen(EScreenMap.GetValue(EScreen.GameVersion).m_Screen))
        {
            (ScreenManager.Instance.GetScreen(EScreenMap.GetValue(EScreen.GameVersion).m_Screen) as GameVersionOverlay)
                .SetBundleVersion = ResourcesLoader.Instance.AssetBundleVersion;
        }
    }

}
