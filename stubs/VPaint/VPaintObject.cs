// Stand-in for the VPaint vertex-painting plug-in (VPaintObject): the painted object's material is set on its renderer.
using UnityEngine;

public class VPaintObject : MonoBehaviour
{
	public void SetInstanceMaterial(Material aMaterial)
	{
		Renderer renderer = GetComponent<Renderer>();
		if (renderer != null)
			renderer.sharedMaterial = aMaterial;
	}
}
