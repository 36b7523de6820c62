/*
 * Resolution tiers with explicit values: HD is 0, SD is 1.
 */
using UnityEngine;

public enum EScreenResolution
{
	HD = 0,
	SD = 1,
}
