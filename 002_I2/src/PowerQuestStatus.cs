/*
 * Quest status values, from NOT_STARTED at 0 to COMPLETED at 3.
 */
using UnityEngine;

public enum PowerQuestStatus
{
    NOT_STARTED,
    IN_PROGRESS,
    REWARD,
    COMPLETED,
}
