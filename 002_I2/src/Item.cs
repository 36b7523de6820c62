/*
 * Base loot item with display data, an owning knight and a stack counter that, only for stackable
 * items, increments up to m_MaxStackSize and resets to zero.
 */
using FrimaEngine;
using UnityEngine;

public class Item : LootInfo
{
    // ReadOnly
    [ReadOnlyAttribute]
    public string m_ItemName;
    public string m_SpriteName;
    public LocalizationID m_NameId;
    public LocalizationID m_DescriptionId;
    public EKnightType m_Knight;
    public int m_RequiredItemLevel;
    [ReadOnlyAttribute]
    public EItemType m_ItemType;
    public bool m_IsUnique;
    public bool m_IsStackable;
    public int m_MaxStackSize;
    // ReadOnly
    [ReadOnlyAttribute]
    public int m_CurrentStackSize;

    [UniqueIdentifierAttribute]
    public string m_ItemId;

    public Item()
    {
        LootType = ELootType.ITEM;
    }

    public EItemType GetItemType()
    {
        return m_ItemType;
    }

    public void AddItemToStack()
    {
        if (m_IsStackable && !IsStackFull())
        {
            ++m_CurrentStackSize;
        }
    }

    /// <summary>
    /// Full once the count reaches the cap, so a cap of 0 makes the item always full and turns
    /// AddItemToStack into a no-op.
    /// </summary>
    public bool IsStackFull()
    {
        return m_CurrentStackSize >= m_MaxStackSize;
    }

    public void ResetStackSize()
    {
        if (m_IsStackable)
        {
            m_CurrentStackSize = 0;
        }
    }
}
