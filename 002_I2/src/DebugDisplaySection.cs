/*
 * Holds one debug section's timed, optionally coloured text lines and renders them as a single
 * rich-text string. AddLine appends entries, reusing pooled ones when any exist. GetAllTextContent
 * formats live lines and moves expired ones back into that pool as it goes. A duration of -1 keeps
 * a line until Clear, 0 shows it once, and a positive value shows it for that many real-time
 * seconds after it was added.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;

public class DebugDisplaySection
{
    private EDebugDisplaySection m_Section;
    private List<DisplayLineEntry> m_LineList = new List<DisplayLineEntry>();
    /// <summary>
    /// Entries taken out of m_LineList by expiry or Clear, handed back out by AddLine before any
    /// new entry is constructed.
    /// </summary>
    private List<DisplayLineEntry> m_LinePool = new List<DisplayLineEntry>();

    public DebugDisplaySection(EDebugDisplaySection aSection)
    {
        m_Section = aSection;
    }

    public static string COLOR_LINE_FORMAT = "<color={0}>{1}</color>\n";
    public static string NORMAL_LINE_FORMAT = "{0}\n";


    public string Name { get { return m_Section.ToString(); } }

    public void AddLine(string aLine, float aDurationInSecond = -1, EDebugDisplayColor aColor = EDebugDisplayColor.Default)
    {
        DisplayLineEntry lDisplayLineEntry;
        if (m_LinePool != null && m_LinePool.Count > 0)
        {
            // Takes the oldest pooled entry. DisplayLineEntry is a struct, so UnPool resets this
            // local copy, and that copy is what gets added.
            lDisplayLineEntry = m_LinePool[0];
            m_LinePool.RemoveAt(0);
            lDisplayLineEntry.UnPool(aLine, aDurationInSecond, aColor);
        }
        else
        {
            lDisplayLineEntry = new DisplayLineEntry(aLine, aDurationInSecond, aColor);
        }
        m_LineList.Add(lDisplayLineEntry);
    }

    public void AddEmptyLine()
    {
        AddLine(string.Empty, -1, EDebugDisplayColor.Default);
    }

    public void AddDivider(EDebugDisplayColor aColor = EDebugDisplayColor.white)
    {
        AddLine("--------------------------------------------------------------------------------------------------------------------------------", -1, aColor);
    }

    public void Clear(bool aClearPool = false)
    {
        // With aClearPool true the pool is emptied and current lines are discarded, not pooled.
        // Otherwise current lines move into the pool for reuse.
        if (aClearPool)
        {
            m_LinePool.Clear();
        }
        else
        {
            foreach (var lDisplayLine in m_LineList)
            {
                m_LinePool.Add(lDisplayLine);
            }
        }

        m_LineList.Clear();
    }

    public string GetAllTextContent()
    {
        string lTextContent = string.Empty;

        DisplayLineEntry lDisplayLineEntry;
        float lRemainingDurationInSeconds;
        float lCurrentTime = Time.realtimeSinceStartup;
        for (int i = 0; i < m_LineList.Count; ++i)
        {
            lDisplayLineEntry = m_LineList[i];
            // Holds seconds elapsed since the line was created or unpooled.
            lRemainingDurationInSeconds = lCurrentTime - lDisplayLineEntry.m_CreationTime;

            // -1 never expires. Any other line shows while elapsed time is below its duration;
            // created at 10.0 with duration 2, it shows at 11.5 and is removed unshown at 12.0.
            if (lDisplayLineEntry.m_DisplayDuration == -1 || lRemainingDurationInSeconds < lDisplayLineEntry.m_DisplayDuration)
            {
                lTextContent += GetLineContent(ref lDisplayLineEntry);
            }
            else
            {
                // need to display one last time
                if (lDisplayLineEntry.m_DisplayDuration == 0)
                {
                    // Elapsed time is never below 0, so a zero-duration line always lands here and
                    // appears in exactly one render. Negative durations other than -1 are removed
                    // without ever showing.
                    lTextContent += GetLineContent(ref lDisplayLineEntry);
                }

                //need to remove element
                m_LineList.RemoveAt(i);
                m_LinePool.Add(lDisplayLineEntry);
                // Stepping i back after RemoveAt makes the loop revisit this index, which now
                // holds the following line.
                --i;
            }
        }
        return lTextContent;
    }

    public string GetLineContent(ref DisplayLineEntry aLineEntry)
    {
        string lDisplayLineEntryText = string.Empty;
        // Default gets no colour tag. Any other colour name comes from the enum's ToString; white
        // with "HP" renders as <color=white>HP</color> plus a newline.
        if (aLineEntry.m_Color == EDebugDisplayColor.Default)
        {
            lDisplayLineEntryText = string.Format(NORMAL_LINE_FORMAT, aLineEntry.m_Line);
        }
        else
        {
            lDisplayLineEntryText = string.Format(COLOR_LINE_FORMAT, aLineEntry.m_Color.ToString(), aLineEntry.m_Line);
        }
        return lDisplayLineEntryText;
    }

    public struct DisplayLineEntry
    {
        public string m_Line;
        public float m_DisplayDuration;
        public float m_CreationTime;
        public EDebugDisplayColor m_Color;

        public DisplayLineEntry(string aLine, float aDisplayDurationInSecond = -1, EDebugDisplayColor aColor = EDebugDisplayColor.Default)
        {
            m_CreationTime = Time.realtimeSinceStartup;
            m_Line = aLine;
            m_DisplayDuration = aDisplayDurationInSecond;
            m_Color = aColor;
        }

        public void UnPool(string aLine, float aDisplayDurationInSecond = -1, EDebugDisplayColor aColor = EDebugDisplayColor.Default)
        {
            // Same assignments as the constructor, restarting the display timer from the current
            // real time.
            m_CreationTime = Time.realtimeSinceStartup;
            m_Line = aLine;
            m_DisplayDuration = aDisplayDurationInSecond;
            m_Color = aColor;
        }
    }
}
