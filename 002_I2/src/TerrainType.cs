/*
 * Terrain kinds; Count, at 3, equals the number of terrains before it.
 */
using UnityEngine;

public enum TerrainType
{
    Mud = 0,
    Water,
    Grass,
    Count
}
