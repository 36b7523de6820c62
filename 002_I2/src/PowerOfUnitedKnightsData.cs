/*
 * Serializable data for this power, with no fields beyond those of PowerData.
 */
using System;

using FrimaEngine;

[Serializable]
public class PowerOfUnitedKnightsData : PowerData {
}
