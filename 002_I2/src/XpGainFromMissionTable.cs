/*
 * Asset holding an array of XPGainForMission entries.
 */
using UnityEngine;

public class XpGainFromMissionTable : ScriptableObject
{
	public XPGainForMission[] Table;
    
}
