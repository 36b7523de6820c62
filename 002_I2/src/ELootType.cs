/*
 * Says whether a loot entry refers to an item or a loot table.
 */
using UnityEngine;

public enum ELootType
{
    ITEM,
    LOOT_TABLE,
}
