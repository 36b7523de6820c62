/*
 * Power data type that adds no fields to PowerData.
 */
using UnityEngine;

public class AllUnreleasedPowerData : PowerData
{
};
