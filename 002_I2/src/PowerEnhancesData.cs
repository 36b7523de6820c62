/*
 * Serializable star count paired with a percent that the inspector keeps between 0 and 1.
 */
using FrimaEngine;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class PowerEnhancesData
{
    public int StarCount;
    [Range(0,1)]
    public float Percent;

}
