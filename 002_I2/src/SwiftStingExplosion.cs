/*
 * Shows one to four layered effect parts on a sting impact, with more parts as a larger share of
 * the chain's enemies has been hit.
 */
using UnityEngine;

public class SwiftStingExplosion : MonoBehaviour 
{
	public GameObject m_FXBase;
	public GameObject m_FXLine;
	public GameObject m_FXPixels;
	public GameObject m_FXExplosion;

	private int m_FXNbStep = 4;
	
	/// <summary>
	/// The stage count is the hit share times 4, truncated. For example, 2 of 5 enemies gives 0.4 ×
	/// 4 = 1.6, which truncates to 1, so the base and line show; the base shows even below one
	/// quarter.
	/// </summary>
	public void Init(int aEnemyCount, int aEnemyAlreadyTargetted)
	{
		float percentTargetted = (float)aEnemyAlreadyTargetted / (float)aEnemyCount;
		int FXPlayed = (int)(percentTargetted * m_FXNbStep);

		if (FXPlayed >= 0)
		{
			m_FXBase.SetActive(true);
			if (FXPlayed >= 1)
			{
				m_FXLine.SetActive(true);
				if (FXPlayed >= 2)
				{
					m_FXPixels.SetActive(true);
					if (FXPlayed >= 3)
					{
						m_FXExplosion.SetActive(true);
					}
				}
			}
		}
	}
}
