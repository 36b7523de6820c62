/*
 * Builds the equipment upgrade table from parsed CSV rows: one entry per row, holding two bonus
 * values, a currency kind, a cost and an upgrade duration, followed by the top bonus values.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class EquipmentProgressionTable : ScriptableObject, ICsvImporter
{
    // Bonus Stat Of All Equipment Item
    public EEquipmentStatModifierCategory ModifierBonusCategory;
    public EStatModifierType FirstModifierBonusType;
    public EStatModifierType SecondModifierBonusType;
    public EStatModifierComputation ModifierComputation;
    // Max Value For The All Equipment Item Bonus Stat
    public float Max1stModifierValue;
    public float Max2ndModifierValue;

    public ItemProgressionEntry[] Table;

    /// <summary>
    /// Zero-based, unlike the enemy and random loot tables.
    /// </summary>
    public ItemProgressionEntry this[int aIndex]
    {
        get { return Table[aIndex]; }
    }

    /// <summary>
    /// Reads one entry per row in order, then takes the last row's bonuses as the maximums, so
    /// aData must hold at least one row or that final index is out of range.
    /// </summary>
    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        int l_RowNb = aData.Count;

        // Parsing progression csv
        Table = new ItemProgressionEntry[l_RowNb];

        for(int i = 0; i < l_RowNb; ++i)
        {
            ItemProgressionEntry l_Entry = new ItemProgressionEntry();
            var l_Row = aData[i];

            // Convert.ToSingle accepts either a boxed int or a boxed float, whereas Cost and
            // UpgradeDuration below must be boxed ints for their casts.
            l_Entry.FirstBonus = System.Convert.ToSingle(l_Row["FirstBonus"]);
            l_Entry.SecondBonus = System.Convert.ToSingle(l_Row["SecondBonus"]);
            // Any currency text other than exactly MemoryBits maps to Blueprint.
            l_Entry.Currency = l_Row["Currency"].ToString() == "MemoryBits" ? EItemType.Currency : EItemType.Blueprint;
            l_Entry.Cost = (int)l_Row["Cost"];
            l_Entry.UpgradeDuration = (int)l_Row["UpgradeDuration"];

            // With the inventory cheat on, every upgrade becomes instant; the check runs only
            // while importing, so toggling it later leaves built entries as they are.
            if( (InventoryManager.IsInstantiated) && (InventoryManager.Instance.m_CheatUpgradeFast == true) )
            {
                l_Entry.UpgradeDuration = 0;
            }
            else
            {
                l_Entry.UpgradeDuration = (int)l_Row["UpgradeDuration"];
            }
            Table[i] = l_Entry;
        }

        // Set the maximum bonus possible
        Max1stModifierValue = Table[Table.Length - 1].FirstBonus;
        Max2ndModifierValue = Table[Table.Length - 1].SecondBonus;
    }
}
