using UnityEngine;

/// <summary>
/// Starts at 1, so the default value 0 matches no member.
/// </summary>
public enum BROOM_OF_DOOM_STATE
{
	APPEAR = 1, //Show the Animation of the broom of doom
	REVOLUTION, //Start the attack circle around the center
	ATTACK, //Start the "Attack"
	REPOSITION, //Back to the revolution
	DISAPPEAR, //Broom of doom disappears 
	NONE,
};
