/*
 * Times screen visits and reports them with screen-specific values through an AnalyticsManager.
 * Each Start method opens a timed event with BeginLogEvent; the matching End method reads
 * GetEventDuration for the same event key, asks CreateParameterArray for an array, fills named
 * values at slots numbered from 2 with SetupParameter, and closes the event with
 * EndLogEventWithParameters. A few screens log a single event with no Start. The upgrade screens
 * also count purchases per upgrade name between Start and End. Each logging method is marked
 * Conditional, so calls to it compile away wherever ENABLE_ANALYTICS is undefined at the call
 * site.
 */
#define ENABLE_ANALYTICS

using UnityEngine;
using System.Collections.Generic;

public class ScreenAnalytics 
{
	/// <summary>
	/// Set once by the constructor; every event goes through it, though some End methods read
	/// durations from AnalyticsManager.Instance instead.
	/// </summary>
	private AnalyticsManager m_Manager;

    /// <summary>
    /// Purchase counts keyed by upgrade name for the current visit: cleared at Start, filled by the
    /// matching On*Bought method and read at End.
    /// </summary>
    public Dictionary<string, int> m_KnightUpgradeBought = new Dictionary<string, int>();
    public Dictionary<string, int> m_VehicleUpgradeBought = new Dictionary<string, int>();

    /// <summary>
    /// The manager is stored as given, with no null check, so a null manager fails on the first
    /// logging call.
    /// </summary>
    public ScreenAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }
	
	#region ResultScreen
    #region StartLogResultScreenEvent
    /// <summary>
    /// The #define above covers only calls in this file; a call in another file survives
    /// compilation only if that file or the build defines ENABLE_ANALYTICS.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogResultScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.ResultScreen);

    }
    #endregion

    #region EndLogResultScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogResultScreenEvent()
    {
        string[] data_;
        // The size passed always equals the highest slot used: here 2, with the duration alone in
        // slot 2.
        m_Manager.CreateParameterArray(2, out data_);

        // The duration is sent as text through ToString, which follows the current culture's
        // number format.
        m_Manager.SetupParameter("Duration", m_Manager.GetEventDuration(AnalyticsEvent.ResultScreen).ToString(), 2, ref data_);

        //End Result Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.ResultScreen, data_);
    }
    #endregion
	#endregion

	#region WorldMapScreen
    #region StartLogWorldMapScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogWorldMapScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.WorldMapScreen);

    }
    #endregion

    #region EndLogWorldMapScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogWorldMapScreenEvent(float aUnitDriven)
    {
        string[] data_;
        // Size 3 covers the duration in slot 2 and the distance in slot 3.
        m_Manager.CreateParameterArray(3, out data_);

        m_Manager.SetupParameter("Duration", m_Manager.GetEventDuration(AnalyticsEvent.WorldMapScreen).ToString(), 2, ref data_);
        // The float is converted with ToString, so it goes out in the current culture's number
        // format.
        m_Manager.SetupParameter("Unit Driven", aUnitDriven.ToString(), 3, ref data_);
		
		//End World Map Screen
		m_Manager.EndLogEventWithParameters(AnalyticsEvent.WorldMapScreen, data_);
    }
    #endregion
	#endregion

	#region MissionBriefScreen
    #region StartLogMissionBriefScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogMissionBriefScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.MissionBriefScreen);

    }
    #endregion

    #region EndLogMissionBriefScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogMissionBriefScreenEvent(string aExitCondition)
    {
        string[] data_;
        // Slot 2 holds the duration and slot 3 the caller's exit reason, passed through unchanged.
        m_Manager.CreateParameterArray(3, out data_);

        m_Manager.SetupParameter("Duration", m_Manager.GetEventDuration(AnalyticsEvent.MissionBriefScreen).ToString(), 2, ref data_);
        m_Manager.SetupParameter("Exit Condition", aExitCondition, 3, ref data_);

        //End Mission Brief Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.MissionBriefScreen, data_);
    }
    #endregion
	#endregion

	#region TouchpointVideoScreen
    #region LogTouchpointVideoScreenEvent
    /// <summary>
    /// A one-shot event: there is no BeginLogEvent for it, so no duration is sent, only the video
    /// ID in slot 2.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogTouchpointVideoScreenEvent(string aVideoPlayed)
    {
        string[] data_;
        m_Manager.CreateParameterArray(2, out data_);

        m_Manager.SetupParameter("Video ID", aVideoPlayed, 2, ref data_);

        //Log Touchpoint Video Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.TouchpointVideoScreen, data_);
    }
    #endregion
	#endregion

    #region PowerSelectorScreen
    #region StartLogPowerSelectorScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogPowerSelectorScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.PowerSelectorScreen);

    }
    #endregion

    #region EndLogPowerSelectorScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogPowerSelectorScreenEvent(string aMissionID, int aTapAmmout)
    {
        string[] data_;
        // Size 4 covers the duration, mission ID and tap count in slots 2 to 4.
        m_Manager.CreateParameterArray(4, out data_);

        m_Manager.SetupParameter("Duration", m_Manager.GetEventDuration(AnalyticsEvent.PowerSelectorScreen).ToString(), 2, ref data_);
        m_Manager.SetupParameter("Mission ID", aMissionID, 3, ref data_);
        m_Manager.SetupParameter("Tap Ammount", aTapAmmout.ToString(), 4, ref data_);

        //End Power Selector Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.PowerSelectorScreen, data_);
    }
    #endregion
    #endregion

    #region ScanScreen
    #region StartLogScanScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogScanScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.ScanScreen);

    }
    #endregion

    #region EndLogScanScreenEvent
    /// <summary>
    /// Unlike the other End methods this one sends no duration; its five values fill slots 2 to 6,
    /// and an omitted aShareScanLevel goes out as "-1".
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogScanScreenEvent(float aScanEnergyAtEnter, float aScanEnergyAtExit, string aEndCondition, string aPowerID, int aShareScanLevel = -1)
    {
        string[] data_;
        m_Manager.CreateParameterArray(6, out data_);

        m_Manager.SetupParameter("Scan Energy At Enter", aScanEnergyAtEnter.ToString(), 2, ref data_);
        m_Manager.SetupParameter("Scan Energy At Exit", aScanEnergyAtExit.ToString(), 3, ref data_);
        m_Manager.SetupParameter("End Condition", aEndCondition, 4, ref data_);
        m_Manager.SetupParameter("Power ID", aPowerID, 5, ref data_);
        m_Manager.SetupParameter("Share Scan Level", aShareScanLevel.ToString(), 6, ref data_);

        //End Scan Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.ScanScreen, data_);
    }
    #endregion
    #endregion

    #region InsufficientEnergyScreen
    #region LogInsufficientEnergyScreenEvent
    /// <summary>
    /// One-shot event with no Start partner; only the power ID is sent, in slot 2.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogInsufficientEnergyScreenEvent(string aPowerID)
    {
        string[] data_;
        m_Manager.CreateParameterArray(2, out data_);

        m_Manager.SetupParameter("Power ID", aPowerID, 2, ref data_);

        //End Insufficient Energy Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.InsufficientEnergyScreen, data_);
    }
    #endregion
    #endregion

    #region SharePowerScreen
    #region StartLogSharePowerScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogSharePowerScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.SharePowerScreen);

    }
    #endregion

    #region EndLogSharePowerScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogSharePowerScreenEvent(string aPowerID, int aLevel)
    {
        string[] data_;
        m_Manager.CreateParameterArray(4, out data_);

        // The duration here comes from the AnalyticsManager.Instance singleton rather than
        // m_Manager, while everything else goes through m_Manager.
        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.SharePowerScreen).ToString(), 2, ref data_);
        m_Manager.SetupParameter("Power ID", aPowerID, 3, ref data_);
        m_Manager.SetupParameter("Power Level", aLevel.ToString(), 4, ref data_);

        //End Share Power Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.SharePowerScreen, data_);
    }
    #endregion
    #endregion

    #region PowerCollectionScreen
    #region StartLogPowerCollectionScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogPowerCollectionScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.PowerCollectionScreen);

    }
    #endregion

    #region EndLogPowerCollectionScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogPowerCollectionScreenEvent(int aPowerTaps, string aExitCondition)
    {
        string[] data_;
        m_Manager.CreateParameterArray(4, out data_);

        // Slot 3 is the tap count as text and slot 4 the caller's exit reason.
        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.PowerCollectionScreen).ToString(), 2, ref data_);
        m_Manager.SetupParameter("Power taps", aPowerTaps.ToString(), 3, ref data_);
        m_Manager.SetupParameter("Exit Condition", aExitCondition, 4, ref data_);
            
        //End Power Collection Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.PowerCollectionScreen, data_);
    }
    #endregion
    #endregion

    #region TryItScreen
    #region StartLogTryItScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogTryItScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.TryItScreen);

    }
    #endregion

    #region EndLogTryItScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogTryItScreenEvent()
    {
        string[] data_;
        m_Manager.CreateParameterArray(2, out data_);

        // Duration only, so the array is sized 2 and uses slot 2 alone.
        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.TryItScreen).ToString(), 2, ref data_);
            
        //End Try It Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.TryItScreen, data_);
    }
    #endregion
    #endregion

    #region QuestScreen
    #region StartLogQuestScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogQuestScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.QuestScreen);
    }
    #endregion

    #region EndLogQuestScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogQuestScreenEvent(int aNbQuestSeen, string aExitCondition)
    {
        string[] data_;
        m_Manager.CreateParameterArray(4, out data_);

        // Slots 2 to 4 carry the duration, the number of quests seen as text, and the exit reason.
        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.QuestScreen).ToString(), 2, ref data_);
        m_Manager.SetupParameter("Quests Seen", aNbQuestSeen.ToString(), 3, ref data_);
        m_Manager.SetupParameter("Exit Condition", aExitCondition, 4, ref data_);
            
        //End Quest Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.QuestScreen, data_);
    }
    #endregion
    #endregion

    #region MainMenuScreen
    #region StartLogMainMenuScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogMainMenuScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.MainMenuScreen);
    }
    #endregion

    #region EndLogMainMenuScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogMainMenuScreenEvent(string aExitCondition)
    {
        string[] data_;
        m_Manager.CreateParameterArray(3, out data_);

        // Size 3 for the duration in slot 2 and the exit reason in slot 3.
        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.MainMenuScreen).ToString(), 2, ref data_);
        m_Manager.SetupParameter("Exit Condition", aExitCondition, 3, ref data_);
            
        //End Main Menu Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.MainMenuScreen, data_);
    }
    #endregion
    #endregion

    #region KnightUpgradeScreen
    #region StartLogKnightUpgradeScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogKnightUpgradeScreenEvent()
    {
        //Start logging time screen
        m_KnightUpgradeBought.Clear();
        m_Manager.BeginLogEvent(AnalyticsEvent.KnightUpgradeScreen);
    }
    #endregion

    #region OnKnightUpgradeBought
    /// <summary>
    /// Adds the name with 0 and then increments, so three purchases of one upgrade give 3; a null
    /// name makes the Dictionary throw ArgumentNullException.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnKnightUpgradeBought(string aUpgrade)
    {
        if(!m_KnightUpgradeBought.ContainsKey(aUpgrade))
        {
            m_KnightUpgradeBought.Add(aUpgrade, 0);
        }
        ++m_KnightUpgradeBought[aUpgrade];
    }
    #endregion

    #region EndLogKnightUpgradeScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogKnightUpgradeScreenEvent()
    {
        string[] data_;
        int idx = 2;
        // One slot for the duration plus a name slot and a count slot per distinct upgrade: with
        // two upgrades bought the size is 2 + 2 × 2 = 6.
        m_Manager.CreateParameterArray(idx + m_KnightUpgradeBought.Count * 2, out data_);

        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.KnightUpgradeScreen).ToString(), idx++, ref data_);

        foreach (KeyValuePair<string, int> item in m_KnightUpgradeBought)
        {
            // Arguments are evaluated left to right, so the label takes idx before the increment:
            // with two upgrades the labels come out as Equipment Upgrade Bought 3, Count 4,
            // Equipment Upgrade Bought 5, Count 6, each matching its slot.
            m_Manager.SetupParameter("Equipment Upgrade Bought " + idx, item.Key.ToString(), idx++, ref data_);
            m_Manager.SetupParameter("Count " + idx, item.Value.ToString(), idx++, ref data_);
        }

        //End Knight Upgrade Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.KnightUpgradeScreen, data_);
    }
    #endregion
    #endregion

    #region VehicleUpgradeScreen
    #region StartLogVehicleUpgradeScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogVehicleUpgradeScreenEvent()
    {
        //Start logging time screen
        m_VehicleUpgradeBought.Clear();
        m_Manager.BeginLogEvent(AnalyticsEvent.VehicleUpgradeScreen);
    }
    #endregion

    #region OnVehicleUpgradeBought
    /// <summary>
    /// Same counting as OnKnightUpgradeBought: insert at 0, then increment.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void OnVehicleUpgradeBought(string aUpgrade)
    {
        if(!m_VehicleUpgradeBought.ContainsKey(aUpgrade))
        {
            m_VehicleUpgradeBought.Add(aUpgrade, 0);
        }
        ++m_VehicleUpgradeBought[aUpgrade];
    }
    #endregion

    #region EndLogVehicleUpgradeScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogVehicleUpgradeScreenEvent()
    {
        string[] data_;
        int idx = 2;
        // Sized like the knight screen: 2 + 2 × the number of distinct upgrades.
        m_Manager.CreateParameterArray(idx + m_VehicleUpgradeBought.Count * 2, out data_);

        m_Manager.SetupParameter("Duration", AnalyticsManager.Instance.GetEventDuration(AnalyticsEvent.VehicleUpgradeScreen).ToString(), idx++, ref data_);

        foreach (KeyValuePair<string, int> item in m_VehicleUpgradeBought)
        {
            // No space precedes the number in this label, so the pairs read Vehicle Upgrade
            // Bought3, Count 4, and so on; the order of pairs follows the Dictionary's enumeration
            // order.
            m_Manager.SetupParameter("Vehicle Upgrade Bought" + idx, item.Key.ToString(), idx++, ref data_);
            m_Manager.SetupParameter("Count " + idx, item.Value.ToString(), idx++, ref data_);
        }

        //End Vehicle Upgrade Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.VehicleUpgradeScreen, data_);
    }
    #endregion
    #endregion

    #region IPHubScreen
    #region StartLogIPHubScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void StartLogIPHubScreenEvent()
    {
        //Start logging time screen
        m_Manager.BeginLogEvent(AnalyticsEvent.IPHubScreen);
    }
    #endregion

    #region EndLogIPHubScreenEvent
    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void EndLogIPHubScreenEvent()
    {
        string[] data_;
        m_Manager.CreateParameterArray(2, out data_);

        // Duration only, read through m_Manager and sent in slot 2.
        m_Manager.SetupParameter("Duration", m_Manager.GetEventDuration(AnalyticsEvent.IPHubScreen).ToString(), 2, ref data_);

        //End IPHub Screen
        m_Manager.EndLogEventWithParameters(AnalyticsEvent.IPHubScreen, data_);
    }
    #endregion
    #endregion
}
