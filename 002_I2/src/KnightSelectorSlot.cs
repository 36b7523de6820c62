/*
 * One clickable knight entry in the selector. It passes clicks on through the KnightClicked event.
 * When the screen assigns or clears its position, it shows or hides the player number and swaps
 * between the select and deselect scale tweens.
 */
using System;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;
using Hydra.Maths;
using TMPro;

public class KnightSelectorSlot : MonoBehaviour 
{
	public TextMeshProUGUI KnightName;
	public EKnightType KnightType;
	public GameObject KnightSelected;
	public TextMeshProUGUI KnightPlayerNum;
	public ImageIgloo SlotImage;
	public TweenScale m_SelectTween;
	public TweenScale m_DeselectTween;
	private TweenScale curTweenScale;
	public Color StartColor;

	void Start()
	{
		// Starts on the deselect tween so the first SetKnightIndex call has a current tween to
		// disable.
		curTweenScale = m_DeselectTween;
		Color col = GetComponent<ImageIgloo>().color;
		// The three-argument Color has alpha 1, so the stored colour drops the image's alpha. The
		// screen restores this colour on deselection.
		StartColor = new Color(col.r, col.g, col.b);
	}

	/// <summary>
	/// -1 means deselected. Any other value is the zero-based position and is shown one higher, so
	/// position 0 displays 1.
	/// </summary>
	public void SetKnightIndex(int aKnightIndex)
	{
		curTweenScale.enabled = false;
		if (aKnightIndex != -1)
		{
			KnightSelected.SetActive(true);
			KnightPlayerNum.text = (aKnightIndex + 1).ToString();
			curTweenScale = m_SelectTween;
		}
		else
		{
			KnightSelected.SetActive(false);
			curTweenScale = m_DeselectTween;
		}
		curTweenScale.enabled = true;
	}

	public void OnKnightClicked()
	{
		if (KnightClicked != null)
		{
			KnightClicked(this);
		}
	}

	public event Action<KnightSelectorSlot> KnightClicked;
}
