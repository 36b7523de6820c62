/*
 * Serializable camera priority levels LOW to HIGH; COUNT equals three, their number.
 */
using System;

[Serializable]
public enum CAM_PRIORITY
{
	LOW,
	MEDIUM,
	HIGH,

	COUNT,
}
