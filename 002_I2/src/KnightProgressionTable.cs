/*
 * Per-level knight stats with a copy helper, read through a zero-based indexer, unlike the
 * one-based enemy table.
 */
using UnityEngine;

[System.Serializable]
public class KnightLevelProgression
{
    public int Level;
    public int Attack;
    public int Defense;
    public int HP;
    public float CriticalChance;
    public float Speed;

    /// <summary>
    /// Overwrites all six fields with the source values.
    /// </summary>
    public void CopyFrom(KnightLevelProgression aToCopy)
    {
        Level = aToCopy.Level;
        Attack = aToCopy.Attack;
        Defense = aToCopy.Defense;
        HP = aToCopy.HP;
        CriticalChance = aToCopy.CriticalChance;
        Speed = aToCopy.Speed;
    }
}

public class KnightProgressionTable : ScriptableObject, ICsvImporter
{
    public KnightLevelProgression[] Table;

    public KnightLevelProgression this[int aIndex]
    {
        get { return Table[aIndex]; }
    }
}
