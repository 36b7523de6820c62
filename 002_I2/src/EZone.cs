/*
 * Zones and vehicle areas; Count is 12, the number of members declared before it.
 */
using UnityEngine;

public enum EZone
{
    Onboarding,
    Knightonia,
    Rockland,
    Wasteland,
    Aurumville,
    InsideFortrex,
    LavaLands,
    VehicleClay,
    VehicleAaron,
    VehicleAxl,
    VehicleLance,
    VehicleMacy,
    Count,
}
