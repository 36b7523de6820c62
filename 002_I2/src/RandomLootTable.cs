/*
 * Builds a per-level table of minimum and maximum loot counts from parsed CSV rows, read through a
 * one-based level index.
 */
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

[System.Serializable]
public class RandomLootProgression
{
    public int Level;
    public int MinLoot;
    public int MaxLoot;

    /// <summary>
    /// Copies all three fields.
    /// </summary>
    public void CopyFrom(RandomLootProgression aToCopy)
    {
        Level = aToCopy.Level;
        MinLoot = aToCopy.MinLoot;
        MaxLoot = aToCopy.MaxLoot;
    }
}

public class RandomLootProgressionTable : ScriptableObject, ICsvImporter
{
    public RandomLootProgression[] Table;

    public RandomLootProgression this[int aIndex]
    {
        // Level 1 maps to Table[0].
        get { return Table[aIndex - 1]; }
    }

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        int lRowNb = aData.Count;
        
        Table = new RandomLootProgression[lRowNb];

        for(int i = 0; i < lRowNb; i++)
        {
            var lRow = aData[i];
    
            RandomLootProgression lTable = new RandomLootProgression();

                // Each column is unboxed, so Level, MinLoot and MaxLoot must hold boxed ints or
                // the cast throws.
                lTable.Level = (int)lRow["Level"];
                lTable.MinLoot = (int)lRow["MinLoot"];
                lTable.MaxLoot = (int)lRow["MaxLoot"];

            Table[i] = lTable;
        }
    }
}
