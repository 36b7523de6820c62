/*
 * Loads the game's version numbers and its remote application configuration, and restarts the game
 * flow on request. Init reads the bundled version text and creates the persistent folders that the
 * config cache needs. LoadAppConfig then tries the server copy of appconfig.json, falls back to
 * the cached copy and then to the one packaged with the app, and raises OnAppConfigLoaded when one
 * has loaded. ReadAppConfig parses the JSON into m_Config, decrypts the protected fields when the
 * config is flagged as encrypted, and parses the per-power release dates. DecryptData is also used
 * for the debug-unlock file check.
 */
#define ENABLE_CRITTERCISM

using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;

using FrimaEngine;

using I2.Loc.SimpleJSON;

/// <summary>
/// Handles initial loading and updating the application.
/// </summary>
public class ApplicationManager : MonoSingleton<ApplicationManager> 
{
    #region Sub-class

    /// <summary>
    /// Wrapper whose Init reads only the "configuration" object of the parsed JSON root.
    /// </summary>
    public struct AppConfig
    {
        public Configuration configuration;

        internal void Init(JSONNode jsonObject)
        {
            configuration = new Configuration();
            configuration.Init(jsonObject["configuration"]);
        }
    }

    public struct Configuration
    {   
        // Data
        public string m_Name;
        public string m_Version;
        public string m_GameServerURL;
        public string m_LegoIdServerURL;
        public int m_AssetBundleServerVersion;
        public int m_DisplayedNewsItem;
        public int m_DisplayedNewsItemMinSpec;
        public bool m_Encrypted;
        public string m_PowerData;

        // APIKeys
        public string m_FlurryApiKeyiOS;
        public string m_FlurryApiKeyAndroid;
        public string m_CrittercismApiKeyiOS;
        public string m_CrittercismApiKeyAndroid;

        public Dictionary<EPower, System.DateTime> releaseDateByPower;

        /// <summary>
        /// Copies the raw JSON values without decrypting them. A non-numeric "bundleversion" or a
        /// non-boolean "encrypted" makes Parse throw, so ReadAppConfig stops before it sets the
        /// success flag. releaseDateByPower starts empty and is filled only by ParsePowerData.
        /// </summary>
        internal void Init(JSONNode jsonObject)
        {
            m_Name = (string)jsonObject["name"];
            m_Version = (string)jsonObject["version"];

			m_GameServerURL = (string)jsonObject["gameserverURL"];
            m_LegoIdServerURL = (string)jsonObject["legoidserverURL"];

            m_AssetBundleServerVersion = int.Parse((string)jsonObject["bundleversion"]);
            m_DisplayedNewsItem = int.Parse((string)jsonObject["displayedNewsItem"]);
            m_DisplayedNewsItemMinSpec = int.Parse((string)jsonObject["displayedNewsItemMinSpec"]);
            m_Encrypted = bool.Parse((string)jsonObject["encrypted"]);
            m_PowerData = (string)jsonObject["gamedata"];

            // APIKeys
            m_FlurryApiKeyiOS = (string)jsonObject["configdata1"];
            m_FlurryApiKeyAndroid = (string)jsonObject["configdata2"];
            m_CrittercismApiKeyiOS = (string)jsonObject["configdata3"];
            m_CrittercismApiKeyAndroid = (string)jsonObject["configdata4"];

			releaseDateByPower = new Dictionary<EPower, System.DateTime>();
        }

		/// <summary>
		/// Expects comma-separated "id~filetime" pairs. For example, "3~131000000000000000" maps
		/// EPower 3 to the UTC time that is that many 100-nanosecond ticks after 1601-01-01. A
		/// duplicate id makes Add throw. A missing '~' or a non-numeric part throws as well.
		/// m_PowerData is cleared at the end, so a second call without a new Init would fail on the
		/// null string.
		/// </summary>
		internal void ParsePowerData()
		{
			string[] firstSplit = m_PowerData.Split(new char[]{','});

			foreach (string item in firstSplit)
			{
				string[] secondSplit = item.Split(new char[]{'~'});
				releaseDateByPower.Add((EPower)(int.Parse(secondSplit[0])), System.DateTime.FromFileTimeUtc(long.Parse(secondSplit[1])));
			}

			m_PowerData = null;
		}
    }

    #endregion

    #region Const
	
    /// <summary>
    /// Joins any base path and sub path with a slash. It is used for both server URLs and local
    /// persistent paths.
    /// </summary>
    private const string APP_CONFIG_SERVER_FULL_PATH_FORMAT = "{0}/{1}";
	private const string APP_CONFIG_SERVER_SUB_PATH = "appconfig.json";
	private const string APP_RESOURCES_LOCAL_FOLDER = "Resources";
	private const string APP_CONFIG_LOCAL_FOLDER = "Resources/Configs";
	private const string APP_CONFIG_LOCAL_SUB_PATH = "Resources/Configs/appconfig.json";

    private const string GAME_VERSION_FORMAT = "{0}.{1}.{2}";

    private const string APP_DEBUG_FILE_PATH_FORMAT = "{0}/Resources/{1}.ini";
    private const string APP_DEBUG_FILE_NAME = "AppDebug";
    private const string APP_DEBUG_PASSWORD = "APP_DEBUG_PASSWORD_PLACEHOLDER";

    #endregion

    public event System.Action OnAppConfigLoaded;

    public TextAsset m_EncryptionKeyAsset;
    public TextAsset m_EncryptionIVAsset;

    public TextAsset m_OfflineAppConfig;

    public Camera m_CameraClearBackBuffer;
   
    int m_MasterVersionNumber;
    int m_MajorVersionNumber;
    int m_MinorVersionNumber;
    string m_GameVersion;
    int m_SvnRevisionNumber;
    int m_MinimumAssetBundleVersion;

    bool m_AppConfigLoadSuccess = false;
    AppConfig m_Config;
    MemoryProfiler m_MemProfiler;

    System.Net.WebClient m_Client;
    System.IO.Stream m_Stream;

    byte[] m_EncryptionKey;
    byte[] m_EncryptionIV;

    bool m_EnableMissingSpaceOnDiskErrorDebug;

    bool m_AppDebugCheckDone;
    bool m_AppDebugExist;

    /// <summary>
    /// Versions are read first so they are available as soon as the singleton exists. The folders
    /// must exist before a downloaded config can be written to the cache.
    /// </summary>
    protected override void Init ()
    {
        LoadVersionAndUpdateVersionNumber();
        CreateMandatoryFoldersInAppPersistantDataFolder();
        DontDestroyOnLoad(m_CameraClearBackBuffer);
        m_MemProfiler = new MemoryProfiler();
    }

    /// <summary>
    /// The result is computed once and then reused. If reading or decryption throws, the flag is
    /// not set, so the check runs again on the next call. The file counts only if its decrypted
    /// text equals APP_DEBUG_PASSWORD exactly.
    /// </summary>
    public bool AppDebugExist()
    {
        if (!m_AppDebugCheckDone)
        {
            string path = string.Format(APP_DEBUG_FILE_PATH_FORMAT, Application.persistentDataPath, APP_DEBUG_FILE_NAME);

            if (File.Exists(path))
            {
                string encryptedData = File.ReadAllText(path);
                string decryptedData = DecryptData(encryptedData);

                if (decryptedData == APP_DEBUG_PASSWORD)
                {
                    m_AppDebugExist = true;
                }
            }

            m_AppDebugCheckDone = true;
        }

        return m_AppDebugExist;
    }

    /// <summary>
    /// File.WriteAllBytes does not create directories, so caching the downloaded config depends on
    /// Resources/Configs existing.
    /// </summary>
    void CreateMandatoryFoldersInAppPersistantDataFolder()
    {
        string path = string.Format(APP_CONFIG_SERVER_FULL_PATH_FORMAT, Application.persistentDataPath, APP_RESOURCES_LOCAL_FOLDER);
        string cachedAppConfigPath = string.Format(APP_CONFIG_SERVER_FULL_PATH_FORMAT, Application.persistentDataPath, APP_CONFIG_LOCAL_FOLDER);

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        if (!Directory.Exists(cachedAppConfigPath))
        {
            Directory.CreateDirectory(cachedAppConfigPath);
        }
    }

    /// <summary>
    /// The resource holds the version on its first line, the revision on its second and an optional
    /// minimum bundle version on its third. For example, "1.4.2\n5321\n7" gives 1.4.2, revision
    /// 5321 and minimum bundle version 7. With fewer than two lines nothing is updated.
    /// </summary>
    void LoadVersionAndUpdateVersionNumber()
    {
        RData versionsRData = RData.FromPath("Version/CompleteVersion", typeof(TextAsset));
        TextAsset asset = versionsRData.target as TextAsset;

        string completeVersion = asset.text;
        string[] split = completeVersion.Split('\n');

        if (split.Length >= 2)
        {
            UpdateVersionVariablesFromParsedData(split[0]);
            int.TryParse(split[1], out m_SvnRevisionNumber);
            if (split.Length >= 3)
            {
                int.TryParse(split[2], out m_MinimumAssetBundleVersion);
            }
        }
    }

    /// <summary>
    /// GameVersion is rebuilt from the parsed integers, so "01.4.2" becomes "1.4.2". With fewer
    /// than three dot-separated parts all fields keep their earlier values.
    /// </summary>
    void UpdateVersionVariablesFromParsedData(string aParsedData)
    {
        string[] tmpArray = aParsedData.Split('.');
        if (tmpArray.Length >= 3)
        {
            int.TryParse(tmpArray[0], out m_MasterVersionNumber);
            int.TryParse(tmpArray[1], out m_MajorVersionNumber);
            int.TryParse(tmpArray[2], out m_MinorVersionNumber);
            
            m_GameVersion = string.Format(GAME_VERSION_FORMAT, m_MasterVersionNumber.ToString(), m_MajorVersionNumber.ToString(), m_MinorVersionNumber.ToString());
        }
    }

    /// <summary>
    /// Compares part by part against the game's own version. At game version 1.2.3, "1.2.0" and
    /// "1.1.9" return true and "1.3.0" returns false. Input with fewer than three parts returns
    /// false. A non-numeric part is read as 0 because TryParse writes 0 on failure.
    /// </summary>
    public bool IsVersionGreaterOrEqual(string aVersion)
    {
        string[] tmpArray = aVersion.Split('.');

        int masterNumber = -1;
        int majorNumber = -1;
        int minorNumber = -1;

        if (tmpArray.Length >= 3)
        {
            int.TryParse(tmpArray[0], out masterNumber);
            int.TryParse(tmpArray[1], out majorNumber);
            int.TryParse(tmpArray[2], out minorNumber);

            if (m_MasterVersionNumber > masterNumber)
                return true;
            if (m_MasterVersionNumber == masterNumber)
            {
                if (m_MajorVersionNumber > majorNumber)
                    return true;
                if (m_MajorVersionNumber == majorNumber && m_MinorVersionNumber >= minorNumber)
                    return true;
            }
        }

        return false;
    }

    public void LoadAppConfig()
    {
        m_AppConfigLoadSuccess = false;
        // The flag is reset so the coroutine's fallback test reflects only this attempt.
        StartCoroutine(LoadAppConfigCoroutine());
    }

    /// <summary>
    /// The transaction ends only when a config loaded and at least one handler is subscribed. Every
    /// other case fails the transaction.
    /// </summary>
    IEnumerator LoadAppConfigCoroutine()
    {
		CrittercismManager.Instance.BeginTransaction(CrittercismManager.Instance.m_GameAppConfigTransaction);
        yield return StartCoroutine(ProcessAppConfigRequest());

        // A failed download, parse or decryption leaves the flag false, so the cached or packaged
        // config is read instead.
        if (!m_AppConfigLoadSuccess)
        {
            LoadCachedAppConfig();
            CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_GameAppConfigTransaction + " LoadCachedAppConfig");
        }

        if (m_AppConfigLoadSuccess && OnAppConfigLoaded != null)
        {
            OnAppConfigLoaded();
			CrittercismManager.Instance.EndTransaction(CrittercismManager.Instance.m_GameAppConfigTransaction);
        }
        else
        {
			CrittercismManager.Instance.FailTransaction(CrittercismManager.Instance.m_GameAppConfigTransaction);
        }
    }

    IEnumerator ProcessAppConfigRequest()
    {
		CrittercismManager.Instance.LoggingBreadcrumbs(CrittercismManager.Instance.m_GameAppConfigTransaction + " ProcessAppConfigRequest");
        // The server base URL comes from Where2GoManager. The cache-invalidation parameter is
        // appended so an earlier response is not reused.
        string path = string.Format(APP_CONFIG_SERVER_FULL_PATH_FORMAT, Where2GoManager.Instance.AssetServerURL, APP_CONFIG_SERVER_SUB_PATH);
        WWW appConfigGetRequest = new WWW(path + WebRequestManager.Instance.CacheInvalidationParam);
        yield return appConfigGetRequest;

        if (string.IsNullOrEmpty(appConfigGetRequest.error))
        {
            // Cache appconfig.json in the persistent Resources/Configs folder

			path = string.Format(APP_CONFIG_SERVER_FULL_PATH_FORMAT, UnityEngine.Application.persistentDataPath, APP_CONFIG_LOCAL_SUB_PATH);

            // The download is cached only once it parsed: on a config that fails to parse or decrypt,
            // ReadAppConfig throws and the fallback loads the cached copy, or the bundled one.
            try
            {
                ReadAppConfig(appConfigGetRequest.text);
                File.WriteAllBytes(path, appConfigGetRequest.bytes);
            }
            catch
            {
            }
		}
		else
		{
			Debug.LogWarning("Enable to fetch AppConfig from server at URL: " + path);
		}
    }

    /// <summary>
    /// On this fallback path any exception from reading or parsing leaves the coroutine. Without a
    /// cached file the packaged TextAsset is used, and ReadAppConfig sets the success flag when
    /// parsing completes.
    /// </summary>
    void LoadCachedAppConfig()
    {
        string path = string.Format(APP_CONFIG_SERVER_FULL_PATH_FORMAT, UnityEngine.Application.persistentDataPath, APP_CONFIG_LOCAL_SUB_PATH);

        if (File.Exists(path))
        {
            string appConfigContent = File.ReadAllText(path);
            ReadAppConfig(appConfigContent);
            m_AppConfigLoadSuccess = true;
        }
        else // Load backup AppConfig
        {
            Debug.LogWarning("Unable to load AppConfig, using the one packaged with the app.");
            ReadAppConfig(m_OfflineAppConfig.text);
        }
    }

    /// <summary>
    /// Decryption must come before ParsePowerData because the encrypted power data is Base64
    /// ciphertext, not "id~filetime" pairs. The fields are assigned straight on m_Config's struct
    /// field, so they change the stored config. The server URLs are pushed to Where2GoManager
    /// before success is signalled.
    /// </summary>
    void ReadAppConfig(string aAppConfigContent)
    {
        JSONNode tmpNode = JSON.Parse(aAppConfigContent);

        m_Config = new AppConfig();
        m_Config.Init(tmpNode);

        if (m_Config.configuration.m_Encrypted)
        {
            m_Config.configuration.m_PowerData = DecryptData(m_Config.configuration.m_PowerData);
            m_Config.configuration.m_FlurryApiKeyiOS = DecryptData(m_Config.configuration.m_FlurryApiKeyiOS);
            m_Config.configuration.m_FlurryApiKeyAndroid = DecryptData(m_Config.configuration.m_FlurryApiKeyAndroid);
            m_Config.configuration.m_CrittercismApiKeyiOS = DecryptData(m_Config.configuration.m_CrittercismApiKeyiOS);
            m_Config.configuration.m_CrittercismApiKeyAndroid = DecryptData(m_Config.configuration.m_CrittercismApiKeyAndroid);
        }

        m_Config.configuration.ParsePowerData();

        Where2GoManager.Instance.UpdateGameServerAndLegoIdServerUrlFromConfig(m_Config.configuration);

        m_AppConfigLoadSuccess = true;
    }

    /// <summary>
    /// The key and IV are decoded from Base64 only once and then reused for every decryption.
    /// </summary>
    void PrepareDecryptionData()
    {
        if (m_EncryptionKey == null)
        {
            m_EncryptionKey = System.Convert.FromBase64String(m_EncryptionKeyAsset.text);
        }

        if (m_EncryptionIV == null)
        {
            m_EncryptionIV = System.Convert.FromBase64String(m_EncryptionIVAsset.text);
        }
    }

    /// <summary>
    /// Decodes the Base64 input and decrypts it with AES, using the default Aes settings plus the
    /// key and IV from the assigned TextAssets. The result is read as text. Input that is not valid
    /// Base64 throws FormatException before any decryption runs.
    /// </summary>
    public string DecryptData(string aTextDataToDecrypt)
    {
        string clearText = string.Empty;

        byte[] cipherText = System.Convert.FromBase64String(aTextDataToDecrypt);

        Aes aesAlgo = Aes.Create();

        PrepareDecryptionData();
        
        ICryptoTransform decryptor = aesAlgo.CreateDecryptor(m_EncryptionKey, m_EncryptionIV);

        using (MemoryStream msDecrypt = new MemoryStream(cipherText))
        {
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            {
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    clearText = srDecrypt.ReadToEnd();
                    srDecrypt.Close();
                }

                csDecrypt.Close();
            }

            msDecrypt.Close();
        }

        decryptor.Dispose();

        return clearText;
    }

    /// <summary>
    /// Blocks until the connection opens or fails. Only the outcome of OpenRead matters, because
    /// the client and stream are disposed in finally on both paths.
    /// </summary>
    public bool PingFile(string aUrl)
    {
        try
        {
            m_Client = new System.Net.WebClient();
            m_Stream = m_Client.OpenRead(aUrl);
            return true;
        }
        catch
        {
            return false;
        }
		finally
		{
			if (m_Client != null)
				m_Client.Dispose();
			if (m_Stream != null)
				m_Stream.Dispose();
		}
    }

    /// <summary>
    /// Waits for the request to complete. Check the result with AsyncPingSucceeded.
    /// </summary>
    public IEnumerator AsyncPing(WWW aRequest)
    {
        yield return aRequest;
    }
    /// <summary>
    /// A finished request counts as successful with no error, or with an error text containing
    /// "404". A request still in progress returns false.
    /// </summary>
    public bool AsyncPingSucceeded(WWW aRequest)
    {
        bool success = false;
        if (aRequest.isDone)
        {
            if (string.IsNullOrEmpty(aRequest.error) || aRequest.error.IndexOf("404") != -1)
            {
                success = true;
            }
        }
        return success;
    }

    #region Properties

    /// <summary>
    /// The master version number of the game.
    /// </summary>
    public int MasterVersionNumber
    {
        get { return m_MasterVersionNumber; }
    }

    /// <summary>
    /// The major version number of the game.
    /// </summary>
    public int MajorVersionNumber
    {
        get { return m_MajorVersionNumber; }
    }

    public int MinorVersionNumber 
    {
        get { return m_MinorVersionNumber; }
    }

    /// <summary>
    /// The game version in the form "MASTER.MAJOR.MINOR"
    /// </summary>
    public string GameVersion
    {
        get { return m_GameVersion; }
    }

    /// <summary>
    /// The version number of the asset SVN trunk.
    /// </summary>
    public int SVNVersionNumber
    {
        get { return m_SvnRevisionNumber; }
    }

    /// <summary>
    /// The minimum version number of the asset bundles allowed
    /// </summary>
    public int MinimumAssetBundleVersion
    {
        get { return m_MinimumAssetBundleVersion; }
    }

    /// <summary>
    /// Read from Where2GoManager, which ReadAppConfig updates from the loaded config.
    /// </summary>
    public string GetLegoServerPath
    {
        get { return Where2GoManager.Instance.LegoIdServerURL; }
    }

    public bool IsConnectedToLegoServer
    {
        // Each read makes a blocking network request through PingFile.
        get { return PingFile(GetLegoServerPath); }
    }

    /// <summary>
    /// Configuration is a struct, so callers get a copy. Its releaseDateByPower dictionary is still
    /// the same shared instance.
    /// </summary>
    public Configuration ApplicationConfig
    {
        get { return m_Config.configuration; }
    }

    public MemoryProfiler MemoryProfiler
    {
        get { return m_MemProfiler; }
    }

    #endregion

    /// <summary>
    /// Progression, inventory and tutorial state are cleared before the scene change. The handler
    /// is subscribed before ChangeLevel so it sees the screens loaded by that change.
    /// </summary>
    public void RestarApp()
    {
        ScreenInfo aScreenInfo = new ScreenInfo(EScreen.FrimaLogo);

        MonoSingleton<ProgressionManager>.Instance.ClearCurrentProgression();
        MonoSingleton<InventoryManager>.Instance.Clear();
        MonoSingleton<TutorialManager>.Instance.ResetTutorial();

        FrimaEngine.ScreenManager.OnScreenLoaded += OnNewUILoaded;
        MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel(EScene.ApplicationLauncher, true, aScreenInfo, false, false, true);
    }

    public void RestartAppAndDeleteSaveData()
    {
        // Save data is deleted before the restart so the relaunched flow starts without it.
        MonoSingleton<SaveManager>.Instance.DeleteSaveGame();
        RestarApp();
    }

    /// <summary>
    /// Transition screens are ignored. The handler removes itself on the first other screen, so the
    /// splash sequence starts once per restart.
    /// </summary>
    void OnNewUILoaded(RData aScreenData, UIScreen aScreen)
    {
        if (!(aScreen is LoadingTransitionScreen))
        {
            FrimaEngine.ScreenManager.OnScreenLoaded -= OnNewUILoaded;
            MonoSingleton<UnityScreenManagerGame>.Instance.HideTransition();
            StartCoroutine(WaitFrimaLogoScreenAndGotoSplashScreen());
        }
    }

    /// <summary>
    /// Keeps the logo visible for two seconds and shows the splash screen before enabling its
    /// buttons. Only then is the logo hidden and the game version widget shown.
    /// </summary>
    IEnumerator WaitFrimaLogoScreenAndGotoSplashScreen()
    {
        yield return new WaitForSeconds(2f);
        var loadingCoroutine = MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.SplashScreen);
        yield return loadingCoroutine.coroutine;
        (loadingCoroutine.Value as SplashScreen).ActivateButtons(true);
        yield return ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.FrimaLogo].m_Screen);
        yield return MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreenMap.Value[EScreen.GameVersion].m_Screen);
    }

    /// <summary>
    /// Unused assets are released first. The collector then runs eight times in a row.
    /// </summary>
    public static IEnumerator ForceMemoryCleanup()
    {
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();
        System.GC.Collect();
    }

    /// <summary>
    /// Nothing in this class clears the flag once it is set.
    /// </summary>
    public void ActivateMissingSpaceOnDiskErrorDebug()
    {
        m_EnableMissingSpaceOnDiskErrorDebug = true;
    }

    public bool EnableMissingSpaceOnDiskErrorDebug 
    { 
        get { return m_EnableMissingSpaceOnDiskErrorDebug; }
    }
}
