using UnityEngine;

/// <summary>
/// A Flags enum of layer bits: a mask is the OR of members, for example KNIGHT | ENEMY = 98304
/// (bits 15 and 16).
/// </summary>
[System.Flags]
public enum LayerMaskConstants
{
    DEFAULT = 1, // Default
    ONE = 2, // While loading, use for displaying the char.
    TWO = 4, // "TutorialLayer"
    THREE = 8, // "TransparentFX"
    WATER = 16, // Water (bit 4)
    UI = 32, // UI (bit 5)
    SIX = 64, // "Player"
    SEVEN = 128, // Enemy
    /// <summary>
    /// 256 is 1 &lt;&lt; 8.
    /// </summary>
    TRANSITION = 256, // Transition
    MAP_SHAKEABLE = 512, // Mapchunk (8)
    GROUND = 1024, // Ground (10)
    COMBAT_FOCUS = 2048, // CombatFocus (11)
    COMBAT_CUBE = 4096, // CombatCube (12)
    FORTREX = 8192, // Fortrex (13)
    ROCK = 16384, // Rock (14)
    /// <summary>
    /// From here each value doubles: KNIGHT is 1 &lt;&lt; 15 and ENEMY is 1 &lt;&lt; 16.
    /// </summary>
    KNIGHT = 32768, // KNIGHT
    ENEMY = 65536, // ENEMY
    CROWD_CONTROLLED_CHARACTER = 131072, // CROWD_CONTROLLED_CHARACTER
    PROJECTILE = 262144, // PROJECTILE
    LOOT = 524288, // LOOT
    ARENA_LIMIT = 1048576, // LIMIT WALL arround arena area.
    TWENTY_ONE = 2097152, // HIT DETECTION e.g ray casting on certain surf
    RAYCAST_DETECTION = 4194304, // RayCast detection Layer
    TOUCH_POINT_CUBE = 8388608, // TouchPointCube
    WORLDMAP_OBSTACLE = 16777216, // Layer to detect that place is either blocked under or above etc.
    IGNORED_COLLIDERS = 33554432, // All the colliders that we want to ignore the hit of say KOCollider, etc etc.
    VIDEO = 67108864, // For videoManager to measure the width , height and then we follow the aspect ratio of the content.
    VEGETATION = 134217728, // To check the vegetation bush.
    FXCOLLIDERS = 268435456, // To check various fx colliders like CoverCharacterCollider.
    POWERHUDCOL = 536870912, // Power Hud Collider, because current hud and its supporting hit detection Layer.
    /// <summary>
    /// 1 &lt;&lt; 30 is the highest bit used; 1 &lt;&lt; 31 would be negative in this int-backed
    /// enum.
    /// </summary>
    GROUND_NEGATOR = 1073741824, // to mainly usefull in video power cutting off all ground retraction for backddrop.
}
