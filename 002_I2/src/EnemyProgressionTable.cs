/*
 * Builds a per-level enemy stat table from parsed CSV rows. Each row becomes an
 * EnemyLevelProgression holding the fixed Level, Damage, HP and Defense columns, with every other
 * numeric column kept as a named custom stat. Rows are read through a one-based level index, and
 * custom stats through the entry's string indexer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EnemyLevelProgression
{
    public int Level;
    public int Damage;
    public int HP;
    public int Defense;

    public EnemyCustomStat[] CustomStatList;

    /// <summary>
    /// Allocates one slot per expected custom stat; the importer later shrinks the array to the
    /// number of slots actually filled.
    /// </summary>
    public EnemyLevelProgression(int aCustomStatCount)
    {
        CustomStatList = new EnemyCustomStat[aCustomStatCount];
    }

    public void CopyFrom(EnemyLevelProgression aToCopy)
    {
        Level = aToCopy.Level;
        Damage = aToCopy.Damage;
        HP = aToCopy.HP;
    }

    public int this[string aStatName]
    {
        get { return GetCustomStatValueByName(aStatName); }
    }

    /// <summary>
    /// Linear search that returns the first stat whose Name matches exactly; the name must be
    /// present, because no match leaves lStat null and reading Value then throws.
    /// </summary>
    int GetCustomStatValueByName(string aStatName)
    {
        EnemyCustomStat lStat = null;

        foreach(var lElement in CustomStatList)
        {
            if(lElement.Name == aStatName)
            {
                lStat = lElement;
                break;
            }
        }

        return lStat.Value;
    }
}

[Serializable]
public class EnemyCustomStat
{
    public string Name;
    public int Value;

    public EnemyCustomStat(string aName, int aValue)
    {
        Name = aName;
        Value = aValue;
    }
}

public class EnemyProgressionTable : ScriptableObject, ICsvImporter
{
    public EnemyLevelProgression[] Table;

    /// <summary>
    /// One-based: level 1 maps to Table[0], so index 0 is out of range.
    /// </summary>
    public EnemyLevelProgression this[int aIndex]
    {
        get { return Table[aIndex - 1]; }
    }

    public void CreateFromParsedCSVData(List<Dictionary<string, object>> aData)
    {
        int lRowNb = aData.Count;

        Table = new EnemyLevelProgression[lRowNb];

        for(int i = 0; i < lRowNb; i++)
        {
            var lRow = aData[i];
            // Every key beyond the four fixed columns is a custom stat, e.g. a row with 6 keys
            // gets 2 slots.
            int lCustomStatCount = lRow.Count - 4;
            EnemyLevelProgression lTable = new EnemyLevelProgression(lCustomStatCount);

            // These casts unbox, so each fixed column must hold a boxed int; a float here throws
            // InvalidCastException.
            lTable.Level = (int)lRow["Level"];
            lTable.Damage = (int)lRow["Damage"];
            lTable.HP = (int)lRow["HP"];
            lTable.Defense = (int)lRow["Defense"];

            int k = 0;
            foreach (var lElement in lRow)
            {
                if(lElement.Key != "Level" && lElement.Key != "Damage" && lElement.Key != "HP" && lElement.Key != "Defense")
                {
                    bool lIsInteger = lElement.Value is int;
                    bool lIsFloat = lElement.Value is float;

	                if(!lIsInteger && !lIsFloat)
	                {
                        Debug.LogError("Enable to parse entry " + lElement.Key + " with value " + lElement.Value.ToString());
                        continue;
	                }

                    // Floats are truncated toward zero, e.g. 2.7 becomes 2.
                    int lValue = lIsFloat ? (int)(float)lElement.Value : (int)lElement.Value;
                    EnemyCustomStat lStat = new EnemyCustomStat(lElement.Key, lValue);
                    lTable.CustomStatList[k] = lStat;
                    ++k;
                }
            }
            // Entries skipped as non-numeric leave unused trailing slots; resizing to k keeps only
            // the filled ones.
            Array.Resize(ref lTable.CustomStatList, k);
            Table[i] = lTable;
        }
    }
}
