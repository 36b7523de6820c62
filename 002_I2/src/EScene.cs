/*
 * Identifies each scene by an integer: launcher, menu and feature scenes first, then fifteen
 * scenes each for Knightonia, Aurumville and Wasteland, and finally the try-power and chapter
 * intro scenes.
 */
using UnityEngine;

public enum EScene
{
    NONE,
    ApplicationLauncher,
    EmptyScene,
    WorldMap,
    /// <summary>
    /// ShieldScanner is set to 5, so no member has the value 4.
    /// </summary>
    ShieldScanner = 5,
    MainMenu,
    Chapter_01_Intro,
    KnightUpgradeRoom,
    PowerCollection,
    Garage,
    Encyclopedia,
    Resultscreen,
    CaveOfGloom,
    FriendScan,
    /// <summary>
    /// PowerSelectorBattle is set to 16, skipping 15; every member after it counts up from here,
    /// starting with Knightonia_Forest_1 at 17.
    /// </summary>
    PowerSelectorBattle = 16,

    Knightonia_Forest_1,
    Knightonia_Forest_2,
    Knightonia_Forest_3_A,
    Knightonia_Forest_3_B,
    Knightonia_Forest_3_C,
    Knightonia_Forest_4,
    Knightonia_Forest_Night_3,
    Knightonia_Night_2,
    Knightonia_Night_3,
    Knightonia_Plain_1,
    Knightonia_Plain_2,
    Knightonia_Plain_3_A,
    Knightonia_Plain_3_B,
    Knightonia_Plain_3_C,
    Knightonia_Plain_4,

    /// <summary>
    /// Aurumville scenes take 32 to 46, after Knightonia at 17 to 31.
    /// </summary>
    Aurumville_Dusk_2,
    Aurumville_Dusk_3_A,
    Aurumville_Dusk_3_B,
    Aurumville_YYYY_1,
    Aurumville_YYYY_2,
    Aurumville_YYYY_3_A,
    Aurumville_YYYY_3_B,
    Aurumville_YYYY_3_C,
    Aurumville_YYYY_4,
    Aurumville_ZZZZ_1,
    Aurumville_ZZZZ_2,
    Aurumville_ZZZZ_3_A,
    Aurumville_ZZZZ_3_B,
    Aurumville_ZZZZ_3_C,
    Aurumville_ZZZZ_4,

    /// <summary>
    /// Wasteland scenes take 47 to 61, leaving TryPower at 62 and the chapter intros at 63 and 64.
    /// </summary>
    Wasteland_Night_2,
    Wasteland_Night_3_A,
    Wasteland_Night_3_B,
    Wasteland_YYYY_1,
    Wasteland_YYYY_2,
    Wasteland_YYYY_3_A,
    Wasteland_YYYY_3_B,
    Wasteland_YYYY_3_C,
    Wasteland_YYYY_4,
    Wasteland_ZZZZ_1,
    Wasteland_ZZZZ_2,
    Wasteland_ZZZZ_3_A,
    Wasteland_ZZZZ_3_B,
    Wasteland_ZZZZ_3_C,
    Wasteland_ZZZZ_4,

    TryPower,
    Chapter_02_Intro,
    Chapter_03_Intro,
}
