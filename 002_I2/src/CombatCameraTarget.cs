/*
 * Keeps this object on its parent's local Z axis at the controlled knight's world-Z distance from
 * the parent, recomputed on Awake and every fixed step; with no controlled knight it stays where
 * it is.
 */
using FrimaEngine;
using UnityEngine;

public class CombatCameraTarget : MonoBehaviour 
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
			var dotX = Vector3.Dot(charPos - transform.parent.position, Vector3.forward);
			transform.localPosition = new Vector3(0, 0, dotX);
		}
	}
}
