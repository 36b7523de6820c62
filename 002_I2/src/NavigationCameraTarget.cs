/*
 * Keeps this object at the controlled knight's X and Z with Y fixed at 0, updated on Awake and
 * every fixed step; with no controlled knight it stays put.
 */
using FrimaEngine;
using UnityEngine;

public class NavigationCameraTarget : MonoBehaviour 
{
	void Awake()
	{
		UpdatePos();
	}

	void FixedUpdate()
	{
		UpdatePos();
	}

	void UpdatePos()
	{
		var controlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		
		if(controlledKnight != null)
		{
			var charPos = controlledKnight.transform.position;
			transform.position = new Vector3(charPos.x, 0, charPos.z);
		}
	}
}
