/*
 * Holds one serialized character spawn point reference, assigned in the editor.
 */
using UnityEngine;

public class CombatZoneEntrance : MonoBehaviour 
{
	public CharacterSpawnPoint m_CharacterSpawnPoint;
}
