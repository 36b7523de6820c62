/*
 * Builds snapshot events about the player's overall progress rather than a single battle: missions
 * completed, power collection, vehicles, team level, unlocked knights, scan energy, memory bits
 * and playtime. Each private logging method reads its figures from the ProgressionManager,
 * InventoryManager or PowerUtil accessors at the moment it runs. It converts them to strings and
 * sends one event through the shared AnalyticsManager. Arrays come from CreateParameterArray with
 * a count equal to the highest slot used, and values are written from slot 2 onward. Nothing is
 * cached between calls, so each event reflects the state at the time of logging.
 */
using UnityEngine;
public class OncePerSessionAnalytics
{
    private AnalyticsManager m_Manager;

    public OncePerSessionAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogAllOncePerSessionEvents()
    {
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogHighestMissionCompleted()
    {
        string[] parameters;
        m_Manager.CreateParameterArray(3, out parameters, true);
        // The value sent under "Mission ID" is HighestCompletedMissionOrder, paired with the
        // manager's total duration for the new game session.
        m_Manager.SetupParameter("Mission ID", ProgressionManager.Instance.HighestCompletedMissionOrder.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Total Playtime", m_Manager.GetNewGameSessionTotalDuration().ToString(), 3, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.HighestMissionCompleted, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogPowerCollection()
    {
        // Each colour contributes the Count of the list returned for it; five colours plus slot 2
        // as the first give a count of 6, filling slots 2 to 6.
        int bluePower = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.BLUE).Count;
        int greenPower = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.GREEN).Count;
        int redPower = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.RED).Count;
        int whitePower = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.WHITE).Count;
        int yellowPower = PowerUtil.GetUnlockedReleasedPowerByColor(EPowerColor.YELLOW).Count;
        string[] parameters;
        m_Manager.CreateParameterArray(6, out parameters, true);
        m_Manager.SetupParameter("Amount of Powers Blue", bluePower.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Green", greenPower.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Red", redPower.ToString(), 4, ref parameters);
        m_Manager.SetupParameter("Amount of Powers White", whitePower.ToString(), 5, ref parameters);
        m_Manager.SetupParameter("Amount of Powers Yellow", yellowPower.ToString(), 6, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.PowerCollection, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogNumberOfQuestsCompleted()
    {
        // Counts entries in CompletedMissionList only; CompletedRandomMissionList is sent in its
        // own event below.
        int numberOfMissionCompleted = ProgressionManager.Instance.CompletedMissionList.Count;
        string[] parameters;
        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Amount", numberOfMissionCompleted.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.MissionsCompleted, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogNumberOfRandomMissionCompleted()
    {
        int numberOfRandomMissionCompleted = ProgressionManager.Instance.CompletedRandomMissionList.Count;
        string[] parameters;
        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Amount", numberOfRandomMissionCompleted.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.RandomMissionCompleted, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogNumberOfVehicleUnlocked()
    {
        int numberOfVehicle = 0;
        int unlockedVehicleLeve = 0;
        var unlockedPlayerList = ProgressionManager.Instance.GetUnlockedPlayerList();
        GarageProgressionManager garageProgressionManager = ProgressionManager.GarageProgressionManager;
        string[] parameters;
        // One slot per unlocked knight plus slot 2 for the total. For example, 3 knights give a
        // count of 5, with their levels in slots 3, 4 and 5.
        m_Manager.CreateParameterArray(2 + unlockedPlayerList.Count, out parameters, true);
        foreach (var player in unlockedPlayerList)
        {
            var playerVehicleProgression = garageProgressionManager.GetVehiculeProgressionByKnight(player);
            unlockedVehicleLeve = playerVehicleProgression.GetVehicleLevel();
            // numberOfVehicle is still the 0-based index here, so the first knight lands in slot 3
            // and each later one in the next slot.
            m_Manager.SetupParameter(player.ToString() + " Vehicle Level", unlockedVehicleLeve.ToString(), 3 + numberOfVehicle, ref parameters);
            numberOfVehicle++;
        }

        // Written after the loop because the total is known only once every knight has been
        // visited; it always equals the list count.
        m_Manager.SetupParameter("Vehicle Amount", numberOfVehicle.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.Vehicles, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogTeamLevel()
    {
        string[] parameters;
        // A single value in slot 2, so the array count is 2.
        int teamLevel = ProgressionManager.Instance.TeamLevel;
        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Team Level", teamLevel.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.TeamLevel, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogUnlockedKnights()
    {
        var unlockList = ProgressionManager.Instance.GetUnlockedPlayerList();
        string[] parameters;
        string unlockedKnightList = string.Empty;
        m_Manager.CreateParameterArray(3, out parameters, true);
        m_Manager.SetupParameter("Knight Amount", unlockList.Count.ToString(), 2, ref parameters);
        foreach (var knight in unlockList)
        {
            // Each name is followed by a space, leaving a trailing space at the end. An empty list
            // gives an empty string and an amount of "0".
            unlockedKnightList += knight.ToString() + " ";
        }

        m_Manager.SetupParameter("Unlocked Knights", unlockedKnightList, 3, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.UnlockedKnight, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogScanEnergy()
    {
        string[] parameters;
        // Both values are sent as float text from ToString, which follows the current culture, so
        // the decimal separator can differ between devices.
        float scanEnergy = ProgressionManager.PowerProgressionManager.ScanEnergy;
        float maxScanEnergy = ProgressionManager.PowerProgressionManager.ScanEnergyMax;
        m_Manager.CreateParameterArray(3, out parameters, true);
        m_Manager.SetupParameter("Current Scan Energy", scanEnergy.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Max Scan Energy", maxScanEnergy.ToString(), 3, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.ScanEnergy, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogMemoryBits()
    {
        string[] parameters;
        // The stored memory-bit amount is read into a float before formatting, so its text follows
        // float formatting rather than integer formatting.
        float currentMemoryBit = InventoryManager.Instance.Wallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit);
        m_Manager.CreateParameterArray(2, out parameters, true);
        m_Manager.SetupParameter("Memory Bits", currentMemoryBit.ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.MemoryBits, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    private void LogTotalPlayTime()
    {
        string[] parameters;
        m_Manager.CreateParameterArray(2, out parameters, true);
        // Uses the same duration source as the highest-mission event, sent alone under its own
        // event type.
        m_Manager.SetupParameter("Total Playtime", m_Manager.GetNewGameSessionTotalDuration().ToString(), 2, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.TotalPlaytime, parameters);
    }
}
