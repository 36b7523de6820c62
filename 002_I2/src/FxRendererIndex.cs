using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One material slot of a renderer that an effect recolours. AssignWithInstantiateSelf puts a
/// copy of the slot's material in place (once), GetInstanceMaterial returns that copy and
/// RevertMaterial puts the original back.
/// </summary>
[Serializable]
public class FxRendererIndex
{
	public Renderer m_Renderer;
	public int m_MaterialIndex;

	private Material mOriginalMaterial;
	private Material mInstanceMaterial;

	public FxRendererIndex(Renderer aRenderer, int aMaterialIndex)
	{
		m_Renderer = aRenderer;
		m_MaterialIndex = aMaterialIndex;
	}

	/// <summary>One entry per material of the renderer.</summary>
	public static List<FxRendererIndex> FromRenderer(Renderer aRenderer)
	{
		List<FxRendererIndex> lResult = new List<FxRendererIndex>();
		if (aRenderer != null)
		{
			for (int i = 0; i < aRenderer.sharedMaterials.Length; i++)
			{
				lResult.Add(new FxRendererIndex(aRenderer, i));
			}
		}
		return lResult;
	}

	public static List<FxRendererIndex> FromRendererList(List<Renderer> aRenderers)
	{
		List<FxRendererIndex> lResult = new List<FxRendererIndex>();
		foreach (Renderer lRenderer in aRenderers)
		{
			lResult.AddRange(FromRenderer(lRenderer));
		}
		return lResult;
	}

	public void AssignWithInstantiateSelf()
	{
		if (mInstanceMaterial != null || m_Renderer == null)
		{
			return;
		}
		Material[] lMaterials = m_Renderer.sharedMaterials;
		mOriginalMaterial = lMaterials[m_MaterialIndex];
		mInstanceMaterial = new Material(mOriginalMaterial);
		lMaterials[m_MaterialIndex] = mInstanceMaterial;
		m_Renderer.sharedMaterials = lMaterials;
	}

	public Material GetInstanceMaterial()
	{
		return mInstanceMaterial;
	}

	public void RevertMaterial()
	{
		if (mInstanceMaterial == null || m_Renderer == null)
		{
			return;
		}
		Material[] lMaterials = m_Renderer.sharedMaterials;
		lMaterials[m_MaterialIndex] = mOriginalMaterial;
		m_Renderer.sharedMaterials = lMaterials;
		UnityEngine.Object.Destroy(mInstanceMaterial);
		mInstanceMaterial = null;
	}
}
