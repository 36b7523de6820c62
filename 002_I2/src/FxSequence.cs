using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recolours material slots over time: Play gives each slot of fxRendererIndexes its own material
/// copy and blends its colour from m_StartColor to m_EndColor in m_Duration seconds; with
/// m_RevertAtEnd the original materials come back at the end.
/// </summary>
public class FxSequence : MonoBehaviour
{
	public List<FxRendererIndex> fxRendererIndexes = new List<FxRendererIndex>();
	public Color m_StartColor = Color.white;
	public Color m_EndColor = Color.white;
	public float m_Duration = 1f;
	public bool m_RevertAtEnd = true;

	public void AssignRenderers(List<Renderer> aRenderers)
	{
		fxRendererIndexes = FxRendererIndex.FromRendererList(aRenderers);
	}

	public void Play()
	{
		StopAllCoroutines();
		StartCoroutine(PlaySequence());
	}

	IEnumerator PlaySequence()
	{
		foreach (FxRendererIndex lIndex in fxRendererIndexes)
		{
			lIndex.AssignWithInstantiateSelf();
		}
		for (float lTime = 0f; lTime < m_Duration; lTime += Time.deltaTime)
		{
			SetColor(Color.Lerp(m_StartColor, m_EndColor, lTime / m_Duration));
			yield return null;
		}
		SetColor(m_EndColor);
		if (m_RevertAtEnd)
		{
			foreach (FxRendererIndex lIndex in fxRendererIndexes)
			{
				lIndex.RevertMaterial();
			}
		}
	}

	void SetColor(Color aColor)
	{
		foreach (FxRendererIndex lIndex in fxRendererIndexes)
		{
			if (lIndex.GetInstanceMaterial() != null)
			{
				lIndex.GetInstanceMaterial().color = aColor;
			}
		}
	}
}
