/*
 * On Start, copies a stored lightmap index and scale/offset into a renderer and looks up each
 * material's shader again by name. It then removes this component, so the work runs once.
 */
using UnityEngine;

using FrimaEngine;

public class LightmapDataApplicator : MonoBehaviour 
{
	public Renderer m_Renderer;
	public int m_LightmapIndex;
	public Vector4 m_LightmapOffset;

	// Use this for initialization
	void Start () 
	{
		SetValuesInRenderer();
		ResetShaders();
		Destroy(this);
	}

	public void SetValuesInRenderer()
	{
		m_Renderer.lightmapIndex = 		m_LightmapIndex;
		m_Renderer.lightmapScaleOffset = 	m_LightmapOffset;
	}

	void ResetShaders()
	{
		for (int i = 0; i < m_Renderer.materials.Length; ++i)
			m_Renderer.materials[i].shader = Shader.Find(m_Renderer.materials[i].shader.name);;
	}
}
