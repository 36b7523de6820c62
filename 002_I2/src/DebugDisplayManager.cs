/*
 * Keeps debug text sections keyed by EDebugDisplaySection, tracks which one is current, and
 * exposes that section's name and rendered text. Sections live in a dictionary for lookup. Those
 * added through AddSectionInternal also go into an ordered list that the step methods walk with
 * wraparound. Calls to members marked Conditional on ENABLE_DEBUG_UTIL are compiled out unless
 * that symbol is defined. Reading the current content goes through
 * DebugDisplaySection.GetAllTextContent, which also drops expired lines.
 */
using FrimaEngine;
using System.Collections.Generic;
using System.Diagnostics;

public class DebugDisplayManager
{
    /// <summary>
    /// Position of m_CurrentSection in m_DisplaySectionList; the step methods wrap it to stay
    /// inside the list.
    /// </summary>
    private int m_CurrentSectionIndex = 0;
    private DebugDisplaySection m_CurrentSection;
    /// <summary>
    /// Holds every section, including ones created by the indexer, which never enter
    /// m_DisplaySectionList.
    /// </summary>
    private Dictionary<EDebugDisplaySection, DebugDisplaySection> m_DisplaySectionBySection = new Dictionary<EDebugDisplaySection, DebugDisplaySection>();
    private List<DebugDisplaySection> m_DisplaySectionList = new List<DebugDisplaySection>();

    private static DebugDisplayManager m_Instance = null;
    private DebugDisplayManager() { }

    /// <summary>
    /// Created lazily on first access. The private constructor leaves this as the only way to get
    /// an instance.
    /// </summary>
    public static DebugDisplayManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new DebugDisplayManager();
            }
            return m_Instance;
        }
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    private void NextSectionInternal()
    {
        // Wraps past the end back to 0; with three sections, index 2 becomes 0. Expects a
        // non-empty list, since indexing an empty one throws.
        m_CurrentSectionIndex++;
        if (m_CurrentSectionIndex >= m_DisplaySectionList.Count)
        {
            m_CurrentSectionIndex = 0;
        }
        m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
    }
    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void NextSection()
    {
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    private void PreviousSectionInternal()
    {
        // Wraps below 0 to the last index; with three sections, index 0 becomes 2.
        m_CurrentSectionIndex--;
        if (m_CurrentSectionIndex < 0)
        {
            m_CurrentSectionIndex = m_DisplaySectionList.Count - 1;
        }
        m_CurrentSection = m_DisplaySectionList[m_CurrentSectionIndex];
    }
    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void PreviousSection()
    {
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    private void AddSectionInternal(EDebugDisplaySection aSection)
    {
        // A key already present, including one made by the indexer, is left alone and the current
        // section is unchanged. A new key becomes current and is appended at the end of the cycle.
        if (!m_DisplaySectionBySection.ContainsKey(aSection))
        {
            m_CurrentSection = new DebugDisplaySection(aSection);
            m_DisplaySectionBySection[aSection] = m_CurrentSection;
            m_DisplaySectionList.Add(m_CurrentSection);
            m_CurrentSectionIndex = m_DisplaySectionList.Count - 1;
        }
    }
    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void AddSection(EDebugDisplaySection aSection)
    {
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    private void RemoveSectionInternal(EDebugDisplaySection aSection)
    {
        // m_CurrentSection and m_CurrentSectionIndex are not updated, so a removed section can
        // stay current until the next step re-reads the list.
        if (m_DisplaySectionBySection.ContainsKey(aSection))
        {
            DebugDisplaySection lSection = m_DisplaySectionBySection[aSection];
            m_DisplaySectionBySection.Remove(aSection);
            m_DisplaySectionList.Remove(lSection);
        }
    }
    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void RemoveSection(EDebugDisplaySection aSection)
    {
    }

    /// <summary>
    /// Never returns null. A missing key gets a new section stored in the dictionary only, so
    /// stepping never reaches it and a later AddSectionInternal for that key does nothing.
    /// </summary>
    public DebugDisplaySection this[EDebugDisplaySection aSection]
    {
        get
        {
            DebugDisplaySection lDebugDisplaySection = null;
            if (m_DisplaySectionBySection.ContainsKey(aSection))
            {
                lDebugDisplaySection = m_DisplaySectionBySection[aSection];
            }
            else
            {
                lDebugDisplaySection = new DebugDisplaySection(aSection);
                m_DisplaySectionBySection[aSection] = lDebugDisplaySection;
            }
            return lDebugDisplaySection;
        }
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    private void AddLineInternal(EDebugDisplaySection aSection, string aLine, float aDurationInSecond = -1, EDebugDisplayColor aColor = EDebugDisplayColor.Default)
    {
        // Lines for a key not yet in the dictionary are dropped rather than creating a section.
        if (m_DisplaySectionBySection.ContainsKey(aSection))
        {
            m_DisplaySectionBySection[aSection].AddLine(aLine, aDurationInSecond, aColor);
        }
    }
    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void AddLine(EDebugDisplaySection aSection, string aLine, float aDurationInSecond = -1, EDebugDisplayColor aColor = EDebugDisplayColor.Default)
    {
    }

    [Conditional("ENABLE_DEBUG_UTIL")]
    private void ClearSectionContentInternal(EDebugDisplaySection aSection)
    {
        if (m_DisplaySectionBySection.ContainsKey(aSection))
        {
            m_DisplaySectionBySection[aSection].Clear();
        }
    }
    [Conditional("ENABLE_DEBUG_UTIL")]
    public static void ClearSectionContent(EDebugDisplaySection aSection)
    {
    }

    public string GetCurrentSectionName()
    {
        string lContent = string.Empty;
        // Empty string until some section has been made current.
        if (m_CurrentSection != null)
        {
            lContent = m_CurrentSection.Name;
        }
        return lContent;
    }

    private string GetCurrentSectionContentInternal()
    {
        string lContent = string.Empty;
        if (m_CurrentSection != null)
        {
            lContent = m_CurrentSection.GetAllTextContent();
        }
        return lContent;
    }
    /// <summary>
    /// Goes through the singleton, so the first call creates it. Because GetAllTextContent prunes
    /// expired lines, each read can change the section.
    /// </summary>
    public static string GetCurrentSectionContent()
    {
        return Instance.GetCurrentSectionContentInternal();
    }
}
