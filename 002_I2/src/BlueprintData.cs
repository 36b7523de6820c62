/*
 * Serializable pairing of a Blueprint with the count of it stacked.
 */
using System;
using UnityEngine;

[Serializable]
public struct BlueprintData
{
	public Blueprint m_Blueprint;
	public int						m_StackCount;
}
