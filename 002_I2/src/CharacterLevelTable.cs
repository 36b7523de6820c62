/*
 * Asset holding an array of CharacterLevel entries as a level table.
 */
using UnityEngine;

public class CharacterLevelTable : ScriptableObject
{
    public CharacterLevel[] Table;
}
