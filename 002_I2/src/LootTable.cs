using UnityEngine;

/// <summary>
/// Values start at 1, so a default of 0 means no kind was set.
/// </summary>
public enum ELootType
{
    LOOT_TABLE = 1,
    LOOT_CONTAINER,
    ITEM,
}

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
