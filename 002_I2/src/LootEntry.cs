/*
 * A serializable drop entry that pairs a loot item with a drop rate and a count; each new entry
 * creates its own LootInfo instance.
 */
using System;
using UnityEngine;

[Serializable]
public class LootEntry
{
	public LootInfo LootInfoData;

	[ Range( 0f, 100f ) ]
	public float DropRate;
	
	[ Range( 0f, 100f ) ]
	public int Count = 1;
	
	
	public LootEntry()
	{
		LootInfoData = ScriptableObject.CreateInstance<LootInfo>();
	}
}
