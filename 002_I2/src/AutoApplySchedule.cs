/*
 * When automatic application happens: at Start, at Awake, or never.
 */
using UnityEngine;

public enum AutoApplySchedule
{
	OnStart,
    OnAwake,
	Never
}
