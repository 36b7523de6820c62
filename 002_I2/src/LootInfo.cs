/*
 * Base loot asset carrying only the loot type tag.
 */
using UnityEngine;

[System.Serializable]
public class LootInfo : ScriptableObject
{
    public ELootType LootType;
}
