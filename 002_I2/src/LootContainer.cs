/*
 * Asset holding an array of loot table entries.
 */
using UnityEngine;

public class LootContainer : ScriptableObject
{
    public LootTableEntry[] Table;
}
