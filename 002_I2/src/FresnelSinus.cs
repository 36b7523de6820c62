/*
 * Drives a fresnel highlight on a list of renderers, with a pulsing selected effect and a short
 * hurt flash. ActivateSelectedEffect starts the pulse. PlayHurt stops it and shows the hurt color
 * at strength 10 for 0.1 s. Afterwards it resumes the pulse if selection is still active, or sets
 * the strength to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FresnelSinus : MonoBehaviour
{
	public Color mSelectedColor;
	public Color mHurtColor;

	public List<Renderer> mRendererList;

	bool mIsSinusActive;

	void Start ()
	{
	}

	IEnumerator DoTheSinus ()
	{
		SetColor (mSelectedColor);

		float lSinus = 0.0f;

		while (mRendererList.Count > 0)
		{
			// Maps the sine from -1..1 onto 0..1: at lSinus = 0 the strength is 0.5, and at pi/2
			// it is 1.
			float lRatio = (Mathf.Sin(lSinus) + 1.0f)/2.0f;

			SetStrength(lRatio);

			// The phase grows by 5 radians per second, giving a full pulse about every 1.26 s.
			lSinus = lSinus + Time.deltaTime * 5.0f;

			yield return null;
		}
	}

	public void ActivateSelectedEffect ()
	{
		mIsSinusActive = true;

		StartCoroutine ("DoTheSinus");
	}

	public void DeactivateSelectedEffect ()
	{
		mIsSinusActive = false;
		StopAllCoroutines ();

		foreach (var lRenderer in mRendererList)
		{
			lRenderer.material.SetFloat ("_FresnelStrength", 0.0f);
		}
	}

	public void PlayHurt ()
	{
		StopAllCoroutines ();
		StartCoroutine ("Hurt");
	}

	IEnumerator Hurt ()
	{
		SetColor (mHurtColor);
		SetStrength (10.0f);

		yield return new WaitForSeconds (0.1f);

		if (mIsSinusActive) {
			StartCoroutine ("DoTheSinus");
		} else {
			SetStrength (0.0f);
		}
	}

	private void SetColor (Color aWantedColor)
	{
		foreach (var lRenderer in mRendererList)
		{
			lRenderer.material.SetColor ("_FresnelColor", aWantedColor);
		}
	}

	private void SetStrength (float aStrength)
	{
		foreach (var lRenderer in mRendererList)
		{
			lRenderer.material.SetFloat ("_FresnelStrength", aStrength);
		}
	}

	void OnDestroy ()
	{
		StopAllCoroutines();
		mRendererList.Clear();
		mRendererList = null;
	}
}
