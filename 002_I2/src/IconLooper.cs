/*
 * Shows a set of pooled FX icons under one anchor, one at a time, and moves to the next every
 * second while two or more are present. Icons are keyed by their EFX value, so adding the same
 * value again only makes it the visible one. Removal returns the object to the FX pool. Every
 * change ends in UpdateCurrentIcon, which hides all icons and then shows the one at the current
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconLooper : MonoBehaviour
{
	private Dictionary<EFX,GameObject> mIconByEFX = new Dictionary<EFX, GameObject>();
	private List<GameObject> mIconList = new List<GameObject>();
	
	private Transform mIconAnchor;
	
	/// <summary>
	/// Index into mIconList of the visible icon; a removal that leaves it past the end resets it to
	/// 0.
	/// </summary>
	private int mCurrentIconIndex;
	/// <summary>
	/// Seconds left before the next rotation. A value of 0 stops rotation, and it is set to 0 once
	/// one or no icons remain.
	/// </summary>
	private float mNextIconDelay;


	public void SetIconAnchor(Transform aIconAnchor)
	{
		mIconAnchor = aIconAnchor;
	}

	public void AddIcon(EFX aIcon, string aPoolGroupName)
	{
		if (mIconByEFX.ContainsKey(aIcon))
		{
			mCurrentIconIndex = mIconList.IndexOf(mIconByEFX[aIcon]);
			if (mIconList.Count >= 2)
			{
				mNextIconDelay = 1f;
			}

			UpdateCurrentIcon();

			return;
		}

		GameObject lIcon = FrimaEngine.MonoSingleton<FXManager>.Instance.PlayFX(aIcon, Vector3.zero, Vector3.forward, 0, aPoolGroupName).gameObject;
		// SetIconAnchor must be called first, since the new icon is parented to that anchor.
		lIcon.transform.parent = mIconAnchor.transform;
		lIcon.transform.localPosition = Vector3.zero;
		lIcon.transform.localScale = Vector3.one;

		mIconList.Add(lIcon);
		mIconByEFX[aIcon] = lIcon;

		mCurrentIconIndex = mIconList.Count - 1;
		if (mIconList.Count >= 2)
		{
			mNextIconDelay = 1f;
		}

		UpdateCurrentIcon();
	}

	public void RemoveIcon(EFX aIcon, string aPoolGroupName)
	{
		if (!mIconByEFX.ContainsKey(aIcon))
		{
			return;
		}

		GameObject lIcon = mIconByEFX[aIcon];
		lIcon.transform.localScale = Vector3.one;
		int lIconIndex = mIconList.IndexOf(lIcon);
		mIconList.RemoveAt(lIconIndex);
		mIconByEFX.Remove(aIcon);
		FrimaEngine.MonoSingleton<FXManager>.Instance.AddToPool(lIcon, aPoolGroupName);
		if (mIconList.Count <= 1)
		{
			mNextIconDelay = 0f;
		}
		mCurrentIconIndex = mCurrentIconIndex >= mIconList.Count ? 0 : mCurrentIconIndex;

		UpdateCurrentIcon();
	}

	private void UpdateCurrentIcon()
	{
		for (int i = 0; i < mIconList.Count; i++)
		{
			mIconList[i].SetActive(false);
		}

		if (mIconList.Count > 0)
		{
			mIconList[mCurrentIconIndex].SetActive(true);
		}
	}


	void Update()
	{
		if (mNextIconDelay > 0)
		{
			mNextIconDelay -= Time.deltaTime;

			if (mNextIconDelay <= 0)
			{
				mNextIconDelay = 1f;
				// Wraps to the first icon after the last, so with 3 icons the order is 0, 1, 2, 0.
				mCurrentIconIndex = ((mCurrentIconIndex + 1) >= mIconList.Count ? 0 : mCurrentIconIndex + 1);
				UpdateCurrentIcon();
			}
		}
	}
}
