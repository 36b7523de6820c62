/*
 * Serializable save state for bosses: the list beaten, plus the previous and current weekly boss
 * timing and status.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public struct BossProgressionSaveData
{
	public List<EEnemy> m_BossBeaten;

	public double m_LastWeeklyBossTime;
	public double m_CurrentWeeklyBossTime;
	public EEnemy m_CurrentWeeklyBoss;
	public bool m_IsCurrentWeeklyBossBeaten;
}
