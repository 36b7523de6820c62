/*
 * Serializable row for one upgrade level: cost, paying currency, two bonus values, and duration in
 * seconds.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemProgressionEntry
{
    public int Cost = default(int);
    public float FirstBonus = default(float);
    public float SecondBonus = default(float);
    public EItemType Currency = default(EItemType);
    public int UpgradeDuration = default(int);
}
