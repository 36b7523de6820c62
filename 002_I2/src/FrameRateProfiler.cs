/*
 * Measures frames per second by counting Update calls over one-second windows of unscaled time.
 * While sampling is on, each window's count is fed into a FrameRateSampledData, which
 * ReportSampledData passes to the FrameCounterOverlay on the same object.
 */
using UnityEngine;

using FrimaEngine;

internal class FrameRateProfiler : MonoSingleton<FrameRateProfiler>
{
	const float SAMPLING_RATE_IN_SECONDE = 1f;

	int m_CurrentFrameRate = 30;
    public int TargetFrameRate
    {
        get { return m_SampledData.TargetFrameRate; }
        set 
        {
            // The new target goes into the sampled data first, so Init works with the updated
            // value and then restarts sampling.
            m_SampledData.Init(value);
            Init();
        }
    }

	public FrameRateSampledData SampledData { get { return m_SampledData; } }


	public int CurrentFrameRate { get { return m_CurrentFrameRate; } }

	int m_CurrentFrameCount = 0;
	bool m_IsSampling = false;
	float m_Dt = 0f;

	FrameCounterOverlay m_FrameCounterView;

	FrameRateSampledData m_SampledData = new FrameRateSampledData();

	protected override void Init()
	{
		m_SampledData.Init(TargetFrameRate);
		// Clearing the flag first lets StartSampling pass its guard, so every Init resets the
		// sampled data and begins a new sampling run.
		m_IsSampling = false;

		m_FrameCounterView = GetComponent<FrameCounterOverlay>();

		StartSampling ();
	}

	void Update()
	{
		m_Dt += Time.unscaledDeltaTime;
		
		// Unscaled time keeps windows in real seconds even when the time scale changes. Resetting
		// m_Dt to zero drops any overshoot past one second.
		if (m_Dt >= SAMPLING_RATE_IN_SECONDE)
		{
			m_CurrentFrameRate = m_CurrentFrameCount;
			m_CurrentFrameCount = 0;

			if ( m_IsSampling )
			{
				m_SampledData.AddFrameRateToStats( m_CurrentFrameRate );
			}

			m_Dt = 0f;
		}
		
		// Counted after the window check, so the frame that closes a window counts toward the next
		// one.
		m_CurrentFrameCount++;
	}

	public void StartSampling()
    {
        if (!m_IsSampling)
        {
            m_SampledData.ResetSampledData();
            m_IsSampling = true;
        }
    }

	public void StopSampling()
	{
		if ( m_IsSampling )
		{
			m_IsSampling = false;
		}
	}

	public void ReportSampledData(string aSceneName)
	{
		StopSampling ();
		m_FrameCounterView.ShowLastLevelSampledData (aSceneName, m_SampledData);
	}
}
