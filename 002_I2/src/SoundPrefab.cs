/*
 * Each member carries an ERData attribute giving a path, an asset name and the GameObject type.
 */
using UnityEngine;
using FrimaEngine;

public enum SoundPrefab
{
    [ERData("Audio/SoundBanks/Music", "Music_Main", typeof(GameObject))]
    Music_Main = 0,
    [ERData("Audio/SoundBanks/SFX", "SFX_UI", typeof(GameObject))]
    SFX_UI = 1,
}
