using UnityEngine;
using FrimaEngine;

public class CrittercismManager : MonoSingleton<CrittercismManager>
{
	#region Member Variable
	private ICrittercism m_Criticism;

	[HideInInspector]
	public string m_SaveGameTransaction = "Save Game";
	[HideInInspector]
	public string m_LoadGameTransaction = "Load Game";
	[HideInInspector]
	public string m_ServerConnectionTransaction = "Server Connection";
	[HideInInspector]
	public string m_Where2GoTransaction = "Where2Go";
	[HideInInspector]
	public string m_GameAppConfigTransaction = "GameAppConfig";
	[HideInInspector]
	public string m_LegoIdAppConfigTransaction = "LegoIdAppConfig";
	[HideInInspector]
	public string m_SwitchLocalizationTransaction = "Switched Localization ";
	[HideInInspector]
	public string m_IPerception = "IPerception";
	[HideInInspector]
	public string m_LegoSDK = "LegoSDK";
	[HideInInspector]
	public string m_VideoTransaction = "Play Video ";
	[HideInInspector]
	public string m_VideoCacheTransaction = "Play Video Cache";

	[HideInInspector]
	public string m_UILoadingBC = "UI Loading ";
	[HideInInspector]
	public string m_EnemyLoadedBC = "Enemy Loaded ";
	[HideInInspector]
	public string m_PowerLoadedBC = "Power Loaded ";
	[HideInInspector]
	public string m_KnightLoadedBC = "Knight Loaded ";
	[HideInInspector]
	public string m_SceneBC = "Scene ";
	[HideInInspector]
	public string m_CutSceneBC = "Cutscene ";
	[HideInInspector]
	public string m_ScanPowerTransaction = "Scanned Power ";
	[HideInInspector]
	public string m_SharePowerTransaction = "Shared Power ";

	[HideInInspector]
	public string m_MissionNodeUnlockBC = "MissionNodeUnlock ";
	[HideInInspector]
	public string m_MissionZoneUnlockBC = "MissionZoneUnlock ";
	[HideInInspector]
	public string m_CastingPowerBC = "Casted Power ";
	[HideInInspector]
	public string m_EnemySpawnBC = "Enemy Spawned ";
	[HideInInspector]
	public string m_EnemyDeadBC = "Enemy Died ";
	[HideInInspector]
	public string m_SwitchKnightBC = "Switched Knight ";
	[HideInInspector]
	public string m_KnightDeadBC = "Knight Died ";

	[HideInInspector]
	public string m_ButtonBC = "Button Clicked ";
	#endregion

	#region Methods

	protected override void Init()
	{

	}

	[System.Diagnostics.Conditional("ENABLE_CRITTERCISM")]
	public void CompleteInitialization()
	{
		ApplicationManager.Configuration lConfig = MonoSingleton<ApplicationManager>.Instance.ApplicationConfig;
		string lApiKey;

#if UNITY_ANDROID
		m_Criticism = new CrittercismAndroidController();
		lApiKey = lConfig.m_CrittercismApiKeyAndroid;
#elif UNITY_IPHONE
		m_Criticism = new CrittercismiOSController();
		lApiKey = lConfig.m_CrittercismApiKeyiIOS;
#else
		m_Criticism = null;
		lApiKey = "";
#endif

		if (m_Criticism != null)
		{
			m_Criticism.Init(lApiKey);
		}
	}

	[System.Diagnostics.Conditional("ENABLE_CRITTERCISM")]
	public void BeginTransaction(string aName)
	{
		if (m_Criticism != null)
		{
			m_Criticism.BeginTransaction(aName); 
		}
	}

	[System.Diagnostics.Conditional("ENABLE_CRITTERCISM")]
	public void EndTransaction(string aName)
	{
		if (m_Criticism != null)
		{
			m_Criticism.EndTransaction(aName);
		}
	}

	[System.Diagnostics.Conditional("ENABLE_CRITTERCISM")]
	public void FailTransaction(string aName)
	{
		if (m_Criticism != null)
		{
			m_Criticism.FailTransaction(aName);
		}
	}

	[System.Diagnostics.Conditional("ENABLE_CRITTERCISM")]
	public void LoggingBreadcrumbs(string aName)
	{
		if (m_Criticism != null) 
		{
			m_Criticism.LoggingBreadcrumbs(aName);
		}
	}
	#endregion
}
