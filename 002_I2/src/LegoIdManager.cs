using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc.SimpleJSON;


public class LegoIdManager : FrimaEngine.MonoSingleton<LegoIdManager>
{	
	// lego id server urls
	private const string CONFIG_CACHE_KEY = "LegoIDConfig"; 
	private const string LEGO_GO_URL_FORMAT = "{0}/{1}/go/203/{2}/{3}?format=json";
	
	// app events	
	public event OnLoggedInDelegate		OnLoggedIn;
	public event OnLoggedOutDelegate			OnLoggedOut;
	public event OnNativeWindowClosedDelegate	OnNativeWindowClosed;
	public event OnGetRequestUpdateDelegate		OnGetRequestUpdateEvent;
	public event OnGetRequestFailedDelegate		OnGetRequestFailedEvent;
	public event OnGetProgressUpdateDelegate		OnGetProgressUpdateEvent;
	
	public event Action OnAppConfigurationReady;
	public event Action OnAppConfigurationError;
	
	// protocol urls
	public string m_GoUrl;
	public string m_LegoIDConfigVersion;
	
	public bool m_FakeUrl;
	public bool m_ShowLog = true;

	public bool IsInitialized
	{
		get;
		private set;
	}
	
	public bool IsLoggedIn
	{
		get;
		private set;
	}
	
	public TextAsset m_OfflineConfig;
	
	private string m_Token;
	public string Token
	{
		get
		{
			return m_Token;
		}
	}
	
	private bool m_ErrorPopupClosed = false;
	
	public Configuration Config
	{
		get
		{
			return m_Config;
		}
	}
	public ConnectionInfo ConInfo
	{
		get
		{
			return m_ConnectionInfo;
		}
	}

	private Configuration m_Config;
	private ConnectionInfo m_ConnectionInfo;
	
	override protected void Init()
	{
		IsInitialized = false;
		IsLoggedIn = false;
		m_Token = string.Empty;

		InitLanguageDictionary();

		FrimaEngine.MonoSingleton<OptionsManager>.Instance.OnLanguageChangedEvent += OnLanguageChanged;
	}

	public void Initialize()
	{
		StartCoroutine(InitCoroutine());
	}
	
	private Dictionary<string, LanguageMap> m_LanguageDictionary;
	private struct LanguageMap
	{
		public LEGOSDKLegalLanguages m_LegoLegalLanguage;
		public string m_CultureName;
		public LanguageMap(LEGOSDKLegalLanguages aLegoLegalLanguage, string aCultureName)
		{
			m_LegoLegalLanguage = aLegoLegalLanguage;
			m_CultureName = aCultureName;
		}
	}
	private void InitLanguageDictionary()
	{
		m_LanguageDictionary = new Dictionary<string, LanguageMap>();

		// Two sets of language definitions so they line up here
		m_LanguageDictionary.Add("en-US", new LanguageMap(LEGOSDKLegalLanguages.LEGO_enUS, "en-US"));
		m_LanguageDictionary.Add("en-GB", new LanguageMap(LEGOSDKLegalLanguages.LEGO_enGB, "en-GB"));
		m_LanguageDictionary.Add("de", new LanguageMap(LEGOSDKLegalLanguages.LEGO_deDE, "de-DE"));
		m_LanguageDictionary.Add("es", new LanguageMap(LEGOSDKLegalLanguages.LEGO_esES, "es-ES"));
		m_LanguageDictionary.Add("nl", new LanguageMap(LEGOSDKLegalLanguages.LEGO_nlNL, "nl-NL"));
		m_LanguageDictionary.Add("ja", new LanguageMap(LEGOSDKLegalLanguages.LEGO_jaJP, "ja-JP"));
		m_LanguageDictionary.Add("ko", new LanguageMap(LEGOSDKLegalLanguages.LEGO_koKR, "ko-KR"));
		m_LanguageDictionary.Add("fr", new LanguageMap(LEGOSDKLegalLanguages.LEGO_frFR, "fr-FR"));

		m_LanguageDictionary.Add("da", new LanguageMap(LEGOSDKLegalLanguages.LEGO_daDK, "da-DK"));
		m_LanguageDictionary.Add("fi", new LanguageMap(LEGOSDKLegalLanguages.LEGO_fiFI, "fi-FI"));
		m_LanguageDictionary.Add("sv", new LanguageMap(LEGOSDKLegalLanguages.LEGO_svSE, "sv-SE"));
		m_LanguageDictionary.Add("nb", new LanguageMap(LEGOSDKLegalLanguages.LEGO_nbNO, "nb-NO"));
		m_LanguageDictionary.Add("zh", new LanguageMap(LEGOSDKLegalLanguages.LEGO_zhCN, "zh-CN"));
		m_LanguageDictionary.Add("cs", new LanguageMap(LEGOSDKLegalLanguages.LEGO_csCZ, "cs-CZ"));
		m_LanguageDictionary.Add("hu", new LanguageMap(LEGOSDKLegalLanguages.LEGO_huHU, "hu-HU"));
		m_LanguageDictionary.Add("it", new LanguageMap(LEGOSDKLegalLanguages.LEGO_itIT, "it-IT"));
		m_LanguageDictionary.Add("pl", new LanguageMap(LEGOSDKLegalLanguages.LEGO_plPL, "pl-PL"));
		m_LanguageDictionary.Add("ru", new LanguageMap(LEGOSDKLegalLanguages.LEGO_ruRU, "ru-RU"));

		m_LanguageDictionary.Add("es-MX", new LanguageMap(LEGOSDKLegalLanguages.LEGO_esAR, "es-AR"));
	}

	public void ManageLegoIDScreen()
	{
		if(IsInitialized)
		{
			if(IsLoggedIn)
			{
				FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.ShowWidgetScreen(EScreen.LegoId,null);
			}
			else
			{
				FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.LegoId);
			}
		}
		else
		{
			FrimaEngine.MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.LegoId);
		}
	}
	
	private LEGOSDKLegalLanguages GetCurrentLegalLanguage()
	{
		LanguageMap legoMapLanguage;
		string currentCulture = I2.Loc.LocalizationManager.CurrentLanguageCode;
		if (!m_LanguageDictionary.TryGetValue(currentCulture, out legoMapLanguage))
		{
			return LEGOSDKLegalLanguages.LEGO_enUS;
		}
		return legoMapLanguage.m_LegoLegalLanguage;
	}

	public string GetCurrentCultureName()
	{
		LanguageMap legoMapLanguage;
		string currentCulture = I2.Loc.LocalizationManager.CurrentLanguageCode;
		if (!m_LanguageDictionary.TryGetValue(currentCulture, out legoMapLanguage))
		{
			return "en-US";
		}
		return legoMapLanguage.m_CultureName;
	}

	private void OnLanguageChanged()
	{
		Initialize();
	}

	public IEnumerator InitCoroutine()
	{
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.BeginTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " Initialization");

		string configurationContent = string.Empty;
		string goURLParamCultureName = GetCurrentCultureName();
		string goURLParamPlatform = "android";
		string goURLParamVersion = m_LegoIDConfigVersion;
		string configurationEndpoint = string.Format(LegoIdManager.LEGO_GO_URL_FORMAT, 
			FrimaEngine.MonoSingleton<Where2GoManager>.Instance.LegoIdServerURL, 
			goURLParamCultureName,
			goURLParamPlatform,
			goURLParamVersion);
		
		Debug.Log ("Configuration Endpoint URL : " + configurationEndpoint);
		
		while(string.IsNullOrEmpty(configurationContent))
		{
			WWW www = new WWW( configurationEndpoint );

			yield return www;
			
			if(string.IsNullOrEmpty(www.error))
			{
				configurationContent = www.text;
				PlayerPrefs.SetString(CONFIG_CACHE_KEY, configurationContent);
			}
			else
			{
				if(PlayerPrefs.HasKey(CONFIG_CACHE_KEY))
					configurationContent = PlayerPrefs.GetString(CONFIG_CACHE_KEY);
				else
					configurationContent = m_OfflineConfig.text;
			}
			
			yield return StartCoroutine(	NotifyUserIfUnableToFindConfigFile(configurationContent));
		}
			
		if(! string.IsNullOrEmpty(configurationContent))
		{
			bool legoIdConfigurationLoaded = false;
			
			try
			{
				var configReply = JSON.Parse(configurationContent);
				
				PlayerPrefs.SetString(CONFIG_CACHE_KEY, configurationContent);
				
				m_Config = new Configuration();
				m_Config.init(configReply["configuration"]);
				
				if(m_Config.killswitch)
				{
					OnError(LegoIDError.KillSwitchOn);
					yield break;
				}
				
				if(! string.IsNullOrEmpty(m_Config.minimumversion))
				{
					if(! FrimaEngine.MonoSingleton<ApplicationManager>.Instance.IsVersionGreaterOrEqual(m_Config.minimumversion))
					{
						OnError(LegoIDError.MinimumVersion);
						yield break;
					}
				}
				
				string experience = m_Config.experience;
				string configEndPoint = m_Config.commonconfigurations.legoid.legoidconfiguration;
				
				FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " SetUpConfigurationURLAndExperience");
				LEGOSDKFacade.Instance.SetUpConfigurationURLAndExperience(experience, configEndPoint);
				legoIdConfigurationLoaded = true;
			}
			catch (Exception e)
			{
				OnError(LegoIDError.RetrieveConfigurationFailed);
				
				if(OnAppConfigurationError != null)
				{
					OnAppConfigurationError();
				}
				
				if(m_ShowLog)
					Debug.Log ("lego id - parsing error: " + e);
			}
			
			if(legoIdConfigurationLoaded && OnAppConfigurationReady != null)
			{
				FrimaEngine.MonoSingleton<CrittercismManager>.Instance.EndTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " Initialization");
				if(OnAppConfigurationReady != null)
				{
					OnAppConfigurationReady();
				}
			}
		}
		else
		{
			if(OnAppConfigurationError != null)
			{
				OnAppConfigurationError();
			}
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.FailTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " Initialization");
			
			if(m_ShowLog)
				Debug.Log ("lego id - no configuration available");
		}		
	}
	
	IEnumerator NotifyUserIfUnableToFindConfigFile(string aConfigurationContent)
	{
		if(string.IsNullOrEmpty(aConfigurationContent))
		{
			string popupTitle = I2.Loc.LocalizationManager.GetTermTranslation("Error/InternetConnection/Title");
			string popupDesc = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Error/InternetConnection/Desc"), 3);
			
			
			m_ErrorPopupClosed = false;
			FrimaEngine.MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(popupTitle, popupDesc, OnConnectionErrorPopupClosed);
			
			while(! m_ErrorPopupClosed)
				yield return null;
		}
	}
	
	void OnConnectionErrorPopupClosed()
	{
		m_ErrorPopupClosed = true;

	}
	
	public void RetrieveToken()
	{
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.BeginTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " RetrieveToken");
		if(m_ShowLog)
			Debug.Log("lego id - retrieve token");

		string tokenRequest = GetTokenRequest();
		
		if(! string.IsNullOrEmpty(tokenRequest))
		{
			OnGetRequestUpdateEvent += OnRetrieveTokenRequestCompleted;
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " GetRequest");
			LEGOSDKFacade.Instance.GetRequest(tokenRequest, "application/json");
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.EndTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " RetrieveToken");
		}
		else
		{
			OnError(LegoIDError.RetrieveTokenFailed);
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.FailTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " RetrieveToken");
			if(m_ShowLog)
				Debug.Log("lego id - cannot retrieve token, missing configuration infos");
		}
	}
	
	private string GetTokenRequest()
	{
		string tokenServerURL = m_Config.commonconfigurations.legoid.legoidtoken;
		string experience = m_Config.experience;
		
		if(	! string.IsNullOrEmpty(tokenServerURL)
		    && ! string.IsNullOrEmpty(experience))
		{
			return tokenServerURL + "/" + experience + ".json";
		}
		return string.Empty;
	}

	private void OnRetrieveTokenRequestCompleted(string aData)
	{
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.BeginTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " ParseResponseToken");
		OnGetRequestUpdateEvent -= OnRetrieveTokenRequestCompleted;
		
		if(aData.Contains("Token") == false && aData != "")
		{
			m_Token = aData;
			return;
		}
		
		try
		{
			var tokenReply = JSON.Parse(aData);
			
			m_Token = tokenReply["Token"];
			
			if(m_ShowLog)
				Debug.Log ("lego id - User Token received");
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.EndTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " ParseResponseToken");
		}
		catch(Exception e)
		{
			if(m_ShowLog)
				Debug.Log ("lego id - parsing error: " + e);
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.FailTransaction(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoIdAppConfigTransaction + " ParseResponseToken");
		}
	}
	
	#region EVENTS
	
	public void OnSetupComplete()
	{
		IsInitialized = true;
		
		if(m_ShowLog)
			Debug.Log("lego id: setup complete");
#if ENABLE_CRITTERCISM
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " GetCurrentUser");
#endif
		LEGOSDKFacade.Instance.GetCurrentUser();
	}
	
	public void OnSetupFail()
	{
		IsInitialized = false;
		
		OnError(LegoIDError.SetupFailed);
		
		if(m_ShowLog)
			Debug.Log("lego id: setup failed");
	}
	
	public void OnCurrentUserSet(string jsonString)
	{
		CloseNativeWindow();
		
		if(m_ShowLog)
			Debug.Log("lego id: json parsed");
		
		var connectionReply = JSON.Parse(jsonString);
		
		m_ConnectionInfo = new ConnectionInfo();
		m_ConnectionInfo.init(connectionReply);
		
		if(m_ShowLog)
			Debug.Log("lego id: json parsed");
		
		bool connectionSucceeded = m_ConnectionInfo.success && m_ConnectionInfo.data.authenticated;
		
		if(IsLoggedIn != connectionSucceeded)
		{
			if(m_ShowLog)
				Debug.Log("lego id: json parsed");
			
			IsLoggedIn = connectionSucceeded;
			
			if(IsLoggedIn)
			{
				RetrieveToken();
				if(OnLoggedIn != null)
				{
					OnLoggedIn();
				}
			}
			else
			{
				if(OnLoggedOut != null)
				{
					OnLoggedOut();
				}
			}
		}
		
		if(m_ShowLog)
		{
			if(m_ConnectionInfo.success == false)
			{
				Debug.Log("lego id: fail to get current user status");
			}
			else
			{
				if(m_ConnectionInfo.data.authenticated == false)
				{
					Debug.Log("lego id: no user logged in");
				}
				else
				{
					Debug.Log("lego id: user '" + m_ConnectionInfo.data.userName + "' logged in");
				}
			}
		}
	}
	
	public void OnCurrentUserFailed(string error)
	{
		OnError(LegoIDError.CurrentUserFailed);
		
		if(m_ShowLog)
			Debug.Log("lego id error: " + error);
	}

#region LOGIN/LOGOUT
	
	public void LogIn()
	{
		
	}
	
	public void LogOut()
	{
		if(m_ShowLog)
		{
			Debug.Log ("legoidmanager log out");
		}

#if ENABLE_CRITTERCISM
        FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " LogOutUser");
#endif
		LEGOSDKFacade.Instance.LogOutUser();
	}
	
	public void Register()
	{
		
	}
	
	public void DoOnLoggedOut()
	{
		IsLoggedIn = false;
		m_Token = string.Empty;
		
		if(OnLoggedOut != null)
		{
			OnLoggedOut();
		}

		if(m_ShowLog)
		{
			Debug.Log("lego id log out");
		}
	}
	
	public void OnLoggedOutFailed()
	{
		OnError(LegoIDError.LogOutFailed);
	}
	
	public void OnRegisterComplete()
	{
		CloseNativeWindow();
	}
	
	public void OnGetRequestUpdate(string aData)
	{
		if(OnGetRequestUpdateEvent != null)
		{
			OnGetRequestUpdateEvent(aData);
		}
	}
	
	public void OnGetRequestFailed(string aError)
	{
		OnError(LegoIDError.GetRequestFailed);
		if(OnGetRequestFailedEvent != null)
		{
			OnGetRequestFailedEvent(aError);
		}
	}

	public void OnGetProgressUpdate(string aProgress)
	{
		if(OnGetProgressUpdateEvent != null)
		{
			OnGetProgressUpdateEvent(aProgress);
		}
	}
	
	public void CloseNativeWindow()
	{
		if(OnNativeWindowClosed != null)
		{
			OnNativeWindowClosed();
		}
	}
#endregion

#region POLICIES
	
	public void PresentPrivacyPolicy()
	{
#if ENABLE_CRITTERCISM
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " PresentPrivacyPolicy");
#endif
		LEGOSDKFacade.Instance.PresentPrivacyPolicy(GetCurrentLegalLanguage());
	}
	
	public void PresentCookiePolicy()
	{
#if ENABLE_CRITTERCISM
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " PresentCookiePolicy");
#endif
		LEGOSDKFacade.Instance.PresentCookiePolicy(GetCurrentLegalLanguage());
	}
	
	public void PresentTermsOfUseInLEGOApps()
	{
#if ENABLE_CRITTERCISM
		FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_LegoSDK + " PresentTermsOfUseInLEGOApps");
#endif
		LEGOSDKFacade.Instance.PresentTermsOfUseInLEGOApps(GetCurrentLegalLanguage());
	}
#endregion

#endregion
	
#region ERRORS
	
	public enum LegoIDError
	{
		RetrieveConfigurationFailed,
		RetrieveTokenFailed,
		SetupFailed,
		CurrentUserFailed,
		LogOutFailed,
		GetRequestFailed,
		KillSwitchOn,
		MinimumVersion
	}
	
	private void OnError(LegoIDError aError)
	{
		switch(aError)
		{
			case LegoIDError.KillSwitchOn:
				FrimaEngine.MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopupBlocker(m_Config.commonconfigurations.appdialogue.warning, m_Config.commonconfigurations.appdialogue.killswitchtext);
				break;
			case LegoIDError.MinimumVersion:
				FrimaEngine.MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopupBlocker(m_Config.commonconfigurations.appdialogue.warning, m_Config.commonconfigurations.appdialogue.minimumversiontext);
				break;
		}
	}
	
	private void OnErrorPopup()
	{
		
	}
#endregion

#region CONFIGURATION STRUCTS

	public struct Configuration
    {
        public string name;
		public string contentlanguage;
		public int version;
		public string experience;
        public string minimumversion;
        public bool killswitch;
        public bool tracking;
        public CommonConfigurations commonconfigurations;
        public CustomValues customValues;
        
        internal void init(JSONNode jsonObject)
        {
            name = jsonObject["@name"];
            contentlanguage = jsonObject["@contentlanguage"];
            version = int.Parse(jsonObject["@version"]);
            experience = jsonObject["experience"];
            minimumversion = jsonObject["minimumversion"];
            killswitch = int.Parse(jsonObject["killswitch"]) != 0 ? true : false;
            tracking = int.Parse(jsonObject["tracking"]) != 0 ? true : false;
            commonconfigurations.init(jsonObject["commonconfigurations"]);
            customValues.init(jsonObject["endpoints"]);
        }
    }

	public struct CommonConfigurations
	{
		public AppDialogue appdialogue;
		public PrivacyPolicy privacypolicy;
		public LegoId legoid;
		
		internal void init(JSONNode jsonObject)
		{
			appdialogue.init(jsonObject["appdialogue"]);
			privacypolicy.init(jsonObject["privacypolicy"]);
			legoid.init(jsonObject["legoid"]);
		}
	}
	
	public struct AppDialogue
	{
		public string killswitchtext;
		public string minimumversiontext;
		public string ok;
		public string warning;
		
		internal void init(JSONNode jsonObject)
		{
			JSONNode cvCustomValues = jsonObject["customvalues"];
			
			killswitchtext = cvCustomValues["killswitchtext"];
			minimumversiontext = cvCustomValues["minimumversiontext"];
			ok = cvCustomValues["ok"];
			warning = cvCustomValues["warning"];
		}
	}

	public struct PrivacyPolicy
	{
		public string cookiepolicy;
		public string privacypolicy;
		
		internal void init(JSONNode jsonObject)
		{
			JSONNode plpEndpoints = jsonObject["endpoints"];
			
			cookiepolicy = plpEndpoints["cookiepolicy"];
			privacypolicy = plpEndpoints["privacypolicy"];
		}
	}

	public struct LegoId
	{
		public string legoidconfiguration;
		public string legoiddeletedaccountsfeed;
		public string legoidmyfriends;
		public string legoidmyfriendswebpage;
		public string legoidtoken;
		
		internal void init(JSONNode jsonObject)
		{
			JSONNode leEndpoints = jsonObject["endpoints"];
			
			legoidconfiguration = leEndpoints["legoidconfiguration"];
			legoiddeletedaccountsfeed = leEndpoints["legoiddeletedaccountsfeed"];
			legoidmyfriends = leEndpoints["legoidmyfriends"];
			legoidmyfriendswebpage = leEndpoints["legoidmyfriendswebpage"];			
			legoidtoken = leEndpoints["legoidtoken"];
		}
	}

	public struct CustomValues
	{
		public string gameassetshost;
		public string newsfeedendpoint;
		public string previewfolder;
		public string videofeedendpoint;

		internal void init(JSONNode jsonObject)
		{
			gameassetshost = jsonObject["gameassetshost"];
			newsfeedendpoint = jsonObject["newsfeedendpoint"];
			newsfeedendpoint = newsfeedendpoint.Replace(" ", "%20");
			
			previewfolder = jsonObject["previewfolder"];
			videofeedendpoint = jsonObject["videofeedendpoint"];
		}
	}

	public struct ConnectionInfo
	{
		public bool success;
		public UserData data;
		
		internal void init (JSONNode jsonObject)
		{
			success = jsonObject["Success"].AsBool;
			
			JSONNode dataObject = jsonObject["Data"];

			data.init(dataObject);		
		}
	}
	
	public struct UserData
	{
		public string userName;
		public bool authenticated;
		public bool needToActivate;
		public bool isChild;
		public int age;
		
		internal void init (JSONNode jsonObject)
		{
			userName = jsonObject["UserName"];
			authenticated = jsonObject["Authenticated"].AsBool;
			needToActivate = jsonObject["NeedToActivate"].AsBool;
			isChild = jsonObject["IsChild"].AsBool;
			age = jsonObject["Age"].AsInt;
		}
	}
	#endregion

	public delegate void OnLoggedInDelegate();
	public delegate void OnLoggedOutDelegate();
	public delegate void OnNativeWindowClosedDelegate();
	public delegate void OnGetRequestUpdateDelegate(string aData);
	public delegate void OnGetRequestFailedDelegate(string aError);
	public delegate void OnGetProgressUpdateDelegate(string aProgress);
}
