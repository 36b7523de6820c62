/*
 * Inspector links that CombatCube uses to switch between its active, inactive and completed looks.
 */
using UnityEngine;

public class CombatCubeReference : MonoBehaviour 
{
	public Animation 	AnimationRef 	= null;
	public Renderer 	IconScreen 		= null;
	public GameObject 	FXActivated 	= null;
	public Material 	MaterialOff 	= null;
}
