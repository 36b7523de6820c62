/*
 * Inspector-configured singleton that holds the stat multiplier ranges for mini bosses and their
 * elite variants, plus a per-enemy elite flag list read by IsElite.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyConfigManager : FrimaEngine.MonoSingleton<EnemyConfigManager> {

    [Tooltip("1.0f == 100% health || 2.0f == 200% health")]
    public Range MiniBossHealthBonusPercent;

    [Tooltip("1.0f == 100% attack || 2.0f == 200% attack")]
    public Range MiniBossAttackBonusPercent;

    [Tooltip("1.0f == 100% size || 2.0f == 200% size")]
    public Range MiniBossSizeBonusPercent;

    [Tooltip("1.0f == 100% health || 2.0f == 200% health")]
    public Range MiniBossEliteHealthBonusPercent;

    [Tooltip("1.0f == 100% attack || 2.0f == 200% attack")]
    public Range MiniBossEliteAttackBonusPercent;

    [Tooltip("1.0f == 100% size || 2.0f == 200% size")]
    public Range MiniBossEliteSizeBonusPercent;

    /// <summary>
    /// Iterated by IsElite without a null check, so it must be assigned before that call.
    /// </summary>
    public List<EnemyIsElite> m_EnemyIsElite;

    protected override void Init() {

    }

    /// <summary>
    /// Linear scan in which the first entry for the enemy decides, so later duplicates are ignored;
    /// an enemy absent from the list is not elite.
    /// </summary>
    public bool IsElite(EEnemy aEnemy) {
        bool lIsElite = false;

        foreach (EnemyIsElite lEnemyIsElite in m_EnemyIsElite) {
            if (lEnemyIsElite.Enemy == aEnemy) {
                lIsElite = lEnemyIsElite.IsElite;
                break;
            }
        }

        return lIsElite;
    }
}

[System.Serializable]
public class EnemyIsElite {
    public EEnemy Enemy;
    public bool IsElite;
}
