// Stand-in for the Melee Weapon Trail plug-in (MeleeWeaponTrail): the trail component keeps its settings; nothing is drawn.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public bool _emit = true;
	public Color[] _colors;
	public Material _material;

	public bool Emit
	{
		get { return _emit; }
		set { _emit = value; }
	}

	public Material TrailMaterial
	{
		get { return _material; }
		set { _material = value; }
	}
}
