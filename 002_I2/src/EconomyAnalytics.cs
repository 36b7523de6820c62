/*
 * Logs economy events through the shared AnalyticsManager: memory bits gained, memory bits spent,
 * and items added to the inventory. Each method sizes its parameter array to its highest slot
 * index and fills slots from 2 upward with the amount, the resulting balance and the location enum
 * as text. It then sends the array under its own event type. The only state kept is the manager
 * reference.
 */
using UnityEngine;
public class EconomyAnalytics
{
    private AnalyticsManager m_Manager;
    public EconomyAnalytics(AnalyticsManager aManager)
    {
        m_Manager = aManager;
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogAddedMemoryBitsEvent(int aMemoryBitsEarned, int aBalanceAfter, EEconomyEventLocation aEarnedWhere)
    {
        string[] parameters;
        m_Manager.CreateParameterArray(4, out parameters, true);
        m_Manager.SetupParameter("How much", aMemoryBitsEarned.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Balance after", aBalanceAfter.ToString(), 3, ref parameters);
        m_Manager.SetupParameter("Earned where", aEarnedWhere.ToString(), 4, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.MemoryBitsEarned, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogSpentMemoryBitsEvent(int aMemorySpent, int aBalanceAfter, EEconomyEventLocation aEarnedWhere)
    {
        string[] parameters;
        m_Manager.CreateParameterArray(4, out parameters, true);
        m_Manager.SetupParameter("How much", aMemorySpent.ToString(), 2, ref parameters);
        m_Manager.SetupParameter("Balance after", aBalanceAfter.ToString(), 3, ref parameters);
        // The location argument keeps the name aEarnedWhere but is sent under the key "Spent
        // where".
        m_Manager.SetupParameter("Spent where", aEarnedWhere.ToString(), 4, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.MemoryBitsSpent, parameters);
    }

    [System.Diagnostics.Conditional("ENABLE_ANALYTICS")]
    public void LogAddItemToInventory(string aItemName, EEconomyEventLocation aEarnedWhere)
    {
        string[] parameters;
        m_Manager.CreateParameterArray(3, out parameters, true);
        // The item name is passed as given, with no conversion, so a null name reaches
        // SetupParameter as null.
        m_Manager.SetupParameter("What", aItemName, 2, ref parameters);
        m_Manager.SetupParameter("Where", aEarnedWhere.ToString(), 3, ref parameters);
        m_Manager.LogEventWithParameters(AnalyticsEvent.InventoryGained, parameters);
    }
}
