/*
 * Selection steps through ProgressionManager's list of unlocked knights and wraps around at both
 * ends. The first time a knight is shown, its visual RData is loaded and instantiated, and the
 * instance is cached in mKnights, so later selections only turn it back on. The knight on show is
 * switched off before the selected type changes. The ShowKnight coroutine then turns the new
 * knight on and moves the upgrade FX onto it. Loading can take several frames, so ShowKnight
 * checks the selection again afterwards and hides a knight that is no longer current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FrimaEngine;
using UnityEngine;

/// <summary>
/// Shows one unlocked knight at a time on the equipment screen. Each knight's visual is loaded
/// from its KnightData, placed at m_IdlePosition and kept (hidden) when another one is selected.
/// OnKnightChanged fires on selection, OnKnightMovedToIdlePosition once the knight stands there.
/// </summary>
public class EquipmentKnigthSpawnManager : MonoSingleton<EquipmentKnigthSpawnManager>
{
	#region Fields
	public Transform m_IdlePosition;
	// The room's upgrade FX, moved onto the knight shown.
	public KnightUpgradeFXHandler m_UpgradeFXHandler;

	public event Action<EKnightType> OnKnightChanged;
	public event Action OnKnightMovedToIdlePosition;

	/// <summary>
	/// None means the knight has not been read from progression yet; CurrentKnightType reads it on
	/// demand.
	/// </summary>
	private EKnightType mCurrentKnightType = EKnightType.None;
	private Dictionary<EKnightType, GameObject> mKnights = new Dictionary<EKnightType, GameObject>();
	#endregion

	protected override void Init()
	{
		mCurrentKnightType = MonoSingleton<ProgressionManager>.Instance.GetLastFirstUsedKnight();
	}

	void Start()
	{
		StartCoroutine(ShowKnight(CurrentKnightType));
	}

	#region Properties
	public EKnightType CurrentKnightType
	{
		get
		{
			// While the field is still None, the last used knight is read from ProgressionManager,
			// so the value is valid even before Init has run.
			if (mCurrentKnightType == EKnightType.None)
			{
				Init();
			}
			return mCurrentKnightType;
		}
	}

	public GameObject CurrentKnight
	{
		get
		{
			GameObject lKnight;
			// Null until the knight's instance has been created by ShowKnight.
			return mKnights.TryGetValue(CurrentKnightType, out lKnight) ? lKnight : null;
		}
	}
	#endregion

	#region Selection
	public void SelectNextKnight()
	{
		SelectKnight(1);
	}

	public void SelectPreviousKnight()
	{
		SelectKnight(-1);
	}

	private void SelectKnight(int aStep)
	{
		ReadOnlyCollection<EKnightType> lKnights = MonoSingleton<ProgressionManager>.Instance.GetUnlockedPlayerList();
		if (lKnights.Count == 0)
		{
			return;
		}
		int lIndex = lKnights.IndexOf(CurrentKnightType);
		// The index wraps both ways. With 3 knights, stepping -1 from index 0 gives ((-1 % 3) + 3)
		// % 3 = 2. When the current knight is not in the list, IndexOf returns -1 and a +1 step
		// lands on index 0.
		lIndex = ((lIndex + aStep) % lKnights.Count + lKnights.Count) % lKnights.Count;
		// The old knight must be hidden before mCurrentKnightType changes, because CurrentKnight
		// looks up the knight by that field.
		if (CurrentKnight != null)
		{
			CurrentKnight.GetComponent<KnightVisualController>().SetKnightActive(false);
		}
		mCurrentKnightType = lKnights[lIndex];
		if (OnKnightChanged != null)
		{
			OnKnightChanged(mCurrentKnightType);
		}
		StartCoroutine(ShowKnight(mCurrentKnightType));
	}

	private IEnumerator ShowKnight(EKnightType aKnightType)
	{
		GameObject lKnight;
		if (!mKnights.TryGetValue(aKnightType, out lKnight))
		{
			RData lVisual = EKnightMap.GetKnightData(aKnightType).m_VisualReference;
			if (!lVisual.IsLoaded)
			{
				yield return lVisual.Load();
			}
			lKnight = Instantiate(lVisual.target) as GameObject;
			// Without an idle position set, the knight is placed at this manager's own transform.
			Transform lIdle = m_IdlePosition != null ? m_IdlePosition : transform;
			lKnight.transform.position = lIdle.position;
			lKnight.transform.rotation = lIdle.rotation;
			lKnight.GetComponent<KnightVisualController>().InitVisualController(aKnightType);
			mKnights[aKnightType] = lKnight;
		}
		// Another knight was selected meanwhile.
		if (aKnightType != mCurrentKnightType)
		{
			lKnight.SetActive(false);
			yield break;
		}
		// Reached only when aKnightType is still selected after any loading, so only the current
		// knight is turned on and receives the FX.
		lKnight.GetComponent<KnightVisualController>().SetKnightActive(true);
		StartCoroutine(lKnight.GetComponent<KnightVisualController>().SetUpgradeFX(m_UpgradeFXHandler));
		if (OnKnightMovedToIdlePosition != null)
		{
			OnKnightMovedToIdlePosition();
		}
	}
	#endregion
}
