/*
 * Serializable record of the last game session's number and total duration.
 */
using System;
using UnityEngine;

[Serializable]
public struct AnalyticsData
{
	public long m_LastGameSessionNumber;
	public double	m_LastGameSessionTotalDuration;
}
