using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Play gives each slot of fxRendererIndexes its own material copy for m_Duration seconds, then
/// puts the original materials back.
/// </summary>
public class FxSequence : MonoBehaviour
{
	public List<FxRendererIndex> fxRendererIndexes = new List<FxRendererIndex>();
	public float m_Duration = 1f;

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
		yield return new WaitForSeconds(m_Duration);
		foreach (FxRendererIndex lIndex in fxRendererIndexes)
		{
			lIndex.RevertMaterial();
		}
	}
}
