/*
 * Leaderboard identifiers; WEEKLY_BATTLE is the single member, with value 0.
 */
using UnityEngine;

public enum ELeaderboards
{
    WEEKLY_BATTLE,
}
