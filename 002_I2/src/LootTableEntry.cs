/*
 * A serializable pair of loot data and its drop chance as an integer.
 */
using System;
using FrimaEngine;

[Serializable]
public class LootTableEntry
{
	public RData m_LootInfoData;
	public int m_DropChance;
}
