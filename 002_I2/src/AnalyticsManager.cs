/*
 * Collects analytics events from the game and forwards them to the Flurry service once
 * CompleteInitialization has started a session. Calls made before that are dropped, though timed
 * events still record their start time. Init creates four helper objects (economy,
 * once-per-session, battle, screen), each given a reference to this manager, and static properties
 * on the singleton expose them. Event parameters travel as a flat string array of name/value pairs
 * built with CreateParameterArray and SetupParameter, then are copied into one shared dictionary
 * before each send. UpdateFromLoadedSaveGame restores a session counter and the accumulated play
 * time, and properties expose them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Analytics;
using System.Diagnostics;

public class AnalyticsManager : FrimaEngine.MonoSingleton<AnalyticsManager>
{
	/// <summary>
	/// Starts at 1 after Init. UpdateFromLoadedSaveGame replaces it with the saved number plus one,
	/// so a saved 5 becomes 6.
	/// </summary>
	private long								m_GameSessionNumber;
	private double 								m_PreviousGameSessionTotalDuration;
	private bool 								m_InitializationCompleted = false;

	private IAnalytics							m_FlurryService;	
	private EconomyAnalytics					m_EconomyAnalytics;
	private OncePerSessionAnalytics 			m_OncePerSessionAnalytics;
	private BattleAnalytics						m_BattleAnalytics;
	private ScreenAnalytics						m_ScreenAnalytics;

	/// <summary>
	/// A shared scratch dictionary reused by every parameterised call, so its contents hold only
	/// until the next such call.
	/// </summary>
	private Dictionary<string, string>			m_ParametersHelper = new Dictionary<string,string>();
	/// <summary>
	/// Start time, in realtimeSinceStartup seconds, of each event that has begun but not yet ended;
	/// one entry per event value.
	/// </summary>
	private Dictionary<AnalyticsEvent, float>	m_TimedEvent = new Dictionary<AnalyticsEvent, float>();

	public static EconomyAnalytics EconomyAnalytics
	{
		get
		{
			return FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.m_EconomyAnalytics;
		}
	}

	public static OncePerSessionAnalytics OncePerSessionAnalytics
	{
		get
		{
			return FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.m_OncePerSessionAnalytics;
		}
	}

	public static BattleAnalytics BattleAnalytics
	{
		get
		{
			return FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.m_BattleAnalytics;
		}
	}

	public static ScreenAnalytics ScreenAnalytics
	{
		get
		{
			return FrimaEngine.MonoSingleton<AnalyticsManager>.Instance.m_ScreenAnalytics;
		}
	}

	/// <summary>
	/// The increment gives 1 for a game with no save; a later UpdateFromLoadedSaveGame overwrites
	/// it.
	/// </summary>
	protected override void Init()
	{
		m_EconomyAnalytics = new EconomyAnalytics(this);
		m_OncePerSessionAnalytics = new OncePerSessionAnalytics(this);
		m_BattleAnalytics = new BattleAnalytics(this);
		m_ScreenAnalytics = new ScreenAnalytics(this);

		m_GameSessionNumber++;
	}

	/// <summary>
	/// With ENABLE_ANALYTICS undefined, calls to this method and the other [Conditional] methods
	/// are removed from callers at compile time, so the service is never started.
	/// </summary>
	[Conditional("ENABLE_ANALYTICS")]
	public void CompleteInitialization()
	{
		ApplicationManager.Configuration lConfig = FrimaEngine.MonoSingleton<ApplicationManager>.Instance.ApplicationConfig;

		m_FlurryService = MonoSingleton<Flurry>.Instance;
		m_FlurryService.SetLogLevel(LogLevel.All);
	
		// The service is given both platform keys from the application configuration.
		m_FlurryService.StartSession (lConfig.m_FlurryApiKeyiOS, lConfig.m_FlurryApiKeyAndroid);

		// The flag is set before LogApplicationVersion because that method does nothing while the
		// flag is false.
		m_InitializationCompleted = true;
		UnityEngine.Debug.Log("Flurry analytics initialization completed!");

		LogApplicationVersion();
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void	LogEvent( AnalyticsEvent aEvent )
	{
		if( m_InitializationCompleted )
		{
			m_FlurryService.LogEvent(aEvent.ToString());

			UnityEngine.Debug.Log("Flurry analytics event logged: " + aEvent.ToString());
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void LogEventWithParameters( AnalyticsEvent aEvent, params string[] aParameters )
	{
		if( m_InitializationCompleted )
		{
			// aParameters must hold name/value pairs: an odd length reads past the end of the
			// array, and a repeated name makes Dictionary.Add throw.
			if(aParameters.Length > 0)
			{
				m_ParametersHelper.Clear();
			}

			for(int i = 0; i < aParameters.Length; i += 2)
			{
				m_ParametersHelper.Add(aParameters[i], aParameters[i+1]);
			}

			m_FlurryService.LogEvent(aEvent.ToString(), m_ParametersHelper );

			UnityEngine.Debug.Log("Flurry analytics event logged: " + aEvent.ToString() + " " + m_ParametersHelper.ToString() );
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	public	void	BeginLogEvent( AnalyticsEvent aEvent )
	{
		if( m_InitializationCompleted )
		{
			m_FlurryService.BeginLogEvent(aEvent.ToString());
		}

		// The start time is recorded even before initialization completes, and a second Begin for
		// the same event keeps the first start time.
		if(!m_TimedEvent.ContainsKey(aEvent))
		{
			m_TimedEvent.Add(aEvent, Time.realtimeSinceStartup);
		}
	}

	/// <summary>
	/// Returns the seconds since the matching Begin call, or 0 when no timer is running; begun at
	/// 12.5 and queried at 20.0 gives 7.5. This method is not conditional, so without
	/// ENABLE_ANALYTICS it always returns 0, because the Begin calls that fill the timer are
	/// compiled out.
	/// </summary>
	public float GetEventDuration(AnalyticsEvent aEvent)
	{
		if(!m_TimedEvent.ContainsKey(aEvent))
		{
			return 0;
		}

		return Time.realtimeSinceStartup - m_TimedEvent[aEvent];
	}

	[Conditional("ENABLE_ANALYTICS")]
	public	void	EndLogEvent( AnalyticsEvent aEvent )
	{
		// The timer is dropped even when the service call below is skipped.
		m_TimedEvent.Remove(aEvent);

		if( m_InitializationCompleted )
		{
			m_FlurryService.EndLogEvent(aEvent.ToString());
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void BeginLogEventWithParameters( AnalyticsEvent aEvent, params string[] aParameters )
	{
		if( m_InitializationCompleted )
		{
			if(aParameters.Length > 0)
			{
				m_ParametersHelper.Clear();
			}

			for(int i = 0; i < aParameters.Length; i += 2)
			{
				m_ParametersHelper.Add(aParameters[i], aParameters[i+1]);
			}

			m_FlurryService.BeginLogEvent(aEvent.ToString(), m_ParametersHelper);
		}

		if(!m_TimedEvent.ContainsKey(aEvent))
		{
			m_TimedEvent.Add(aEvent, Time.realtimeSinceStartup);
		}
	}

	[Conditional("ENABLE_ANALYTICS")]
	public	void	EndLogEventWithParameters( AnalyticsEvent aEvent, params string[] aParameters )
	{
		// Unlike EndLogEvent, nothing is sent unless a matching Begin recorded a timer.
		if(!m_TimedEvent.ContainsKey(aEvent))
		{
			return;
		}

		m_TimedEvent.Remove(aEvent);

		if( m_InitializationCompleted )
		{
			if(aParameters.Length > 0)
			{
				m_ParametersHelper.Clear();
			}
			
			for(int i = 0; i < aParameters.Length; i += 2)
			{
				m_ParametersHelper.Add(aParameters[i], aParameters[i+1]);
			}

			m_FlurryService.EndLogEvent(aEvent.ToString(), m_ParametersHelper);
		}
	}

	/// <summary>
	/// Allocates two slots per parameter. With the default flag the session ID takes parameter 1
	/// (slots 0 and 1), so callers fill their own values from parameter 2.
	/// </summary>
	public void CreateParameterArray( int aParamCount, out string[] aOutParamArray, bool aSetSessionIdAsFirstPram = true)
	{
		aOutParamArray = new string[aParamCount * 2];

		if (aSetSessionIdAsFirstPram)
		{
			SetupSessionIdParameter(1, ref aOutParamArray);
		}
	}

	public void SetupParameter( string aParamName, string aParamValue, int aParamNumber, ref string[] aParamList)
	{
		// Parameter numbers are 1-based: number 3 writes the name to slot 4 and the value to slot
		// 5.
		int paramArrayStart = (aParamNumber - 1) * 2;
		int paramArrayEnd = paramArrayStart + 1;

		aParamList[paramArrayStart] = aParamName;
		aParamList[paramArrayEnd] = aParamValue;
	}

	public void SetupSessionIdParameter(int aParamNumber, ref string[] aParamList)
	{
		SetupParameter("Session ID", m_GameSessionNumber.ToString(), aParamNumber, ref aParamList);
	}

	[Conditional("ENABLE_ANALYTICS")]
	public void LogApplicationVersion()
	{
		if(m_InitializationCompleted)
		{
			ApplicationManager lAppManager = FrimaEngine.MonoSingleton<ApplicationManager>.Instance;
			// The version string joins the three numbers with dots, for example 2.1.0.
			String lAppVersion = lAppManager.MasterVersionNumber.ToString() + "." + lAppManager.MajorVersionNumber.ToString() + "." + lAppManager.MinorVersionNumber.ToString();

			m_FlurryService.LogAppVersion(lAppVersion);
		}
	}

	/// <summary>
	/// The stored duration is the total from all earlier sessions; the current session's time is
	/// added only in GetNewGameSessionTotalDuration.
	/// </summary>
	public void UpdateFromLoadedSaveGame( long aLastGameSessionNumber, double aLastTotalGameSessionDuration)
	{
		m_GameSessionNumber = aLastGameSessionNumber + 1;
		m_PreviousGameSessionTotalDuration = aLastTotalGameSessionDuration;
	}

	public double GetNewGameSessionTotalDuration()
	{
		// Adds the earlier sessions' total to this session's time, so 3600 and 120 give 3720.
		return m_PreviousGameSessionTotalDuration + FrimaEngine.MonoSingleton<TimeManager>.Instance.CurrentGameSessionDuration;
	}

	public long GameSessionNumber
	{
		get
		{
			return m_GameSessionNumber;
		}
	}

	public double PreviousTotalGameSessionDuration
	{
		get
		{
			return m_PreviousGameSessionTotalDuration;
		}
	}
}
