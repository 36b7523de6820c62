/*
 * Keeps a histogram of sampled frame rates and derives min, max and average from it. Init sizes
 * the table to the target rate and must run before the first AddFrameRateToStats, since the table
 * starts null. Each added sample updates one bucket and then recomputes all three statistics.
 */
using UnityEngine;

public class FrameRateSampledData
{
    /// <summary>
    /// One counter per bucket; bucket i is reported as a rate of i + 1.
    /// </summary>
    private int[] m_FrameRateTable;
    private int m_TargetFrameRate = 30;
    private int m_MinFrameRate;
    private int m_MaxFrameRate;
    private int m_AverageFrameRate;


    #region GETTER/SETTER


    public int TargetFrameRate
    {
        get { return m_TargetFrameRate; }
    }
    public int MinFrameRate
    {
        get { return m_MinFrameRate; }
    }
    public int MaxFrameRate
    {
        get { return m_MaxFrameRate; }
    }
    public int AverageFrameRate
    {
        get { return m_AverageFrameRate; }
    }


    #endregion


    /// <summary>
    /// Reallocates only when the size changes, so calling again with the same target keeps the
    /// earlier counts.
    /// </summary>
    public void Init(int aTargetFrameRate = 30)
    {
        m_TargetFrameRate = aTargetFrameRate;

        if (m_FrameRateTable == null || m_FrameRateTable.Length != aTargetFrameRate)
        {
            m_FrameRateTable = new int[aTargetFrameRate];
        }
    }


    public void AddFrameRateToStats(int aFrameRate)
    {
        // Rates at or above the target fall into the last bucket: with target 30, a rate of 45
        // counts in bucket 29. The rate must not be negative, or the index falls outside the
        // table.
        int index = Mathf.Min(aFrameRate, m_TargetFrameRate - 1);

        m_FrameRateTable[index]++;

        ComputeStats();
    }


    public void ResetSampledData()
    {
        for (int i = 0; i < m_FrameRateTable.Length; i++)
        {
            m_FrameRateTable[i] = 0;
        }
    }


    private void ComputeStats()
    {
        ComputeMinFrameRate();
        ComputeMaxFrameRate();
        ComputeAverageFrameRate();
    }


    private void ComputeMinFrameRate()
    {
        const int ONE_SAMPLE = 1;

        // Stays at the target when no bucket holds a sample.
        m_MinFrameRate = m_TargetFrameRate;

        for (int i = 0, count = m_FrameRateTable.Length, currentFrameCount; i < count; i++)
        {
            currentFrameCount = m_FrameRateTable[i];

            if (currentFrameCount != 0)
            {
                m_MinFrameRate = i + ONE_SAMPLE;
                break;
            }
        }
    }


    private void ComputeMaxFrameRate()
    {
        const int ONE_SAMPLE = 1;

        m_MaxFrameRate = m_TargetFrameRate;

        for (int i = m_FrameRateTable.Length - 1, currentFrameCount; i > -1; i--)
        {
            currentFrameCount = m_FrameRateTable[i];

            if (currentFrameCount != 0)
            {
                m_MaxFrameRate = i + ONE_SAMPLE;
                break;
            }
        }
    }


    private void ComputeAverageFrameRate()
    {
        const int ONE_SAMPLE = 1;
        int sampleCount = 0;
        int sampleTotal = 0;

        for (int i = 0, count = m_FrameRateTable.Length, currentSampleCount; i < count; i++)
        {
            currentSampleCount = m_FrameRateTable[i];

            sampleCount += currentSampleCount;
            sampleTotal += currentSampleCount * (i + ONE_SAMPLE);
        }

        // Removes one sample at the minimum rate from both sums: two samples in bucket 29 and one
        // in bucket 14 give 3 and 75, then 2 and 60, so the average is 30. With fewer than two
        // samples, the previous average is kept, and the division truncates.
        sampleCount -= (int)ONE_SAMPLE;
        sampleTotal -= m_MinFrameRate;

        if (sampleCount > 0)
        {
            m_AverageFrameRate = sampleTotal / sampleCount;
        }
    }
}
