/*
 * Each frame, writes the tracked enemy's current fight time into a text field once a boss has been
 * set.
 */
using UnityEngine;
using TMPro;

public class WeeklyBossScore : MonoBehaviour
{
    public TextMeshProUGUI m_TimerText;
    private EnemyController m_TrackingEnemyController;

    void Update()
    {
        // Until SetTrackingBoss receives a non-null enemy, the text is left unchanged.
        if (m_TrackingEnemyController != null)
        {
            System.TimeSpan fightTime = m_TrackingEnemyController.GetCurrentFightTime();
            m_TimerText.text = string.Format("{0:0}:{1:00}:{2:00}", fightTime.Minutes, fightTime.Seconds, fightTime.Milliseconds);
        }
    }

    public void SetTrackingBoss(EnemyController aEnemyController)
    {
        m_TrackingEnemyController = aEnemyController;
    }
}
