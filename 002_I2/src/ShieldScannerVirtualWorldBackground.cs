/*
 * Controls an animated background that stays paused until DisolveVirtualWorld resumes it. A
 * coroutine then pauses it again after m_PauseDisolveAnimationDelay seconds and raises
 * OnDisolveAnimationCompleted. GetBackToVirtualWorld restarts playback at 0.5, and
 * SetBackgroundColorFromPowerColor retints the animation's gradients.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ShieldScannerVirtualWorldBackground : MonoBehaviour
{
	public AnimateProperty m_BackgroundAnimatedProperty;
	public Color[] m_BackgroundColorByPowerColor;
	public float m_PauseDisolveAnimationDelay = 2.0f;

	public event Action OnDisolveAnimationCompleted;

	private void Awake()
	{
		m_BackgroundAnimatedProperty.Pause();
	}

	public void DisolveVirtualWorld()
	{
		m_BackgroundAnimatedProperty.Resume();
		StartCoroutine(WaitAndPauseAnimation());
	}

	private IEnumerator WaitAndPauseAnimation()
	{
		yield return new WaitForSeconds(m_PauseDisolveAnimationDelay);
		m_BackgroundAnimatedProperty.Pause();
		if (OnDisolveAnimationCompleted != null)
		{
			OnDisolveAnimationCompleted();
		}
	}	

	public void GetBackToVirtualWorld()
	{
		m_BackgroundAnimatedProperty.PlayAt(0.5f);
	}

	public void SetBackgroundColorFromPowerColor(EPowerColor aPowerColor)
	{
		// The array is indexed by the enum's integer value, so it needs an entry at every power
		// colour index passed in.
		Color newPowerColor = m_BackgroundColorByPowerColor[(int)aPowerColor];

		foreach (var gradientCol in m_BackgroundAnimatedProperty.colorValue)
		{
			GradientColorKey[] colorKeys = new GradientColorKey[gradientCol.colorKeys.Length];
			for (int i = 0; i < colorKeys.Length; i++)
			{
				GradientColorKey colorKey = gradientCol.colorKeys[i];
				Color colorVal = colorKey.color;
				// Grey keys are kept, judged by exact equality of red, green and blue: (0.5, 0.5,
				// 0.5) stays while (0.5, 0.5, 0.6) becomes the power colour. Black and white also
				// count as grey.
				if (!IsColorGrey(colorVal))
				{
					colorKey.color = newPowerColor;
				}
				colorKeys[i] = colorKey;
			}
			gradientCol.SetKeys(colorKeys, gradientCol.alphaKeys);
		}
	}

	private bool IsColorGrey(Color aColor)
	{
		return aColor.r == aColor.g && aColor.r == aColor.b;
	}
}
