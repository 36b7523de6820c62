/*
 * Loot asset tagged LOOT_TABLE at construction, with entries read through a zero-based indexer.
 */
using UnityEngine;

public class LootTable : LootInfo, ICsvImporter
{
    public LootTableEntry[] Table;

    public LootTable()
    {
        LootType = ELootType.LOOT_TABLE;
    }

    public LootTableEntry this[int aIndex]
    {
        get { return Table[aIndex]; }
    }
}
