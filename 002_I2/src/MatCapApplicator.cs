/*
 * When enabled, sets MatCap textures on the materials of this object's SkinnedMeshRenderer, taking
 * each texture from the LevelLoader on the tagged object. m_MatCapTypes holds one type per
 * material slot, in slot order. The component destroys itself on success or failure, so it applies
 * at most once.
 */
using UnityEngine;
using UnityEngine.UI;

using FrimaEngine;

public class MatCapApplicator : MonoBehaviour 
{
	#region Enums
	
	// PUBLIC
	public enum MatCApType
	{
		Gloss = 0,
		SemiGloss,
		Matte, 
		Lava
	};
	
	#endregion // Enums
	
	#region Constants

	const string LEVEL_LOADER_TAG = "LevelLoader";

	#endregion // Constants
	
	// Public Member Variables
	public MatCApType[] m_MatCapTypes;

	// Private Member Variables	
	SkinnedMeshRenderer m_CharacterRenderer;


	void OnEnable()
	{
		ApplyMatCap();
	}

	void ApplyMatCap()
	{
		GameObject levelLoaderObject = GameObject.FindGameObjectWithTag(LEVEL_LOADER_TAG);
		if (levelLoaderObject == null)
		{
			Destroy(this);
			return;
		}

		LevelLoader levelLoader = levelLoaderObject.GetComponent<LevelLoader>();
		if (levelLoader == null)
		{
			Destroy(this);
			return;
		}

		m_CharacterRenderer = gameObject.GetComponent<SkinnedMeshRenderer>();
		if (m_CharacterRenderer == null)
		{
			Destroy(this);
			return;
		}
		// Slot counts must match exactly; for example, two materials with three types stops before
		// any texture is set.
		if (m_CharacterRenderer.materials.Length != m_MatCapTypes.Length)
		{
			Destroy(this);
			return;
		}
		for (int i = 0; i < m_MatCapTypes.Length; ++i)
		{
			RData matCap = levelLoader.MatCap(m_MatCapTypes[i]);
			// A null here ends the loop, and the earlier slots keep the textures already set.
			if (matCap == null)
			{
				Destroy(this);
				return;
			}
			Texture2D matCapData = matCap.target as Texture2D;
		
			// Materials without a _MatCap property are skipped silently.
			if (m_CharacterRenderer.materials[i].HasProperty("_MatCap"))
			{
				m_CharacterRenderer.materials[i].SetTexture("_MatCap", matCapData);
			}
		}
		
		Destroy(this);
	}
}
