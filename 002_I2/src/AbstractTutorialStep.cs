using System;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

/// <summary>
/// Base of the tutorial steps. A step is initialized (Init, then OnTutorialStepInitialized), begun
/// by its owner (Begin) and completed (Complete, then OnTutorialStepCompleted). It may show its
/// dialog list through DialogManager and play its sub steps (SubStepList, RData of other steps)
/// one after the other: each is loaded, initialized and begun, and its completion plays the next
/// one; after the last one the step completes. Reset puts it back before Begin and raises
/// OnTutorialStepReset. Coroutines run on CoroutineManager, since steps are data objects.
/// </summary>
public abstract class AbstractTutorialStep : MonoBehaviour
{
	#region Fields
	public ETutorialStep TutorialStep;
	public RData[] SubStepList = new RData[0];
	public List<DialogTextData> mDialogList;
	// Loads every sub step during Init instead of each one when it is played.
	public bool PreloadAllSubsteps;
	// Completed at once by TutorialManager in normal progression.
	public bool SkipInNormalProgression;
	public bool m_HideDialogOnStepCompleted = true;

	// Index of the sub step being played; -1 before the first one.
	[NonSerialized]
	public int mNextSubStepIndex = -1;
	protected int mTotalSubStep;
	protected AbstractTutorialStep mCurrentSubStep;
	protected RData mCurrentSubStepData;
	protected bool mIsCompleted;
	protected bool mHasBegun;

	public event Action OnTutorialStepCompleted;
	public event Action OnTutorialStepInitialized;
	public event Action OnTutorialStepReset;
	#endregion

	#region Properties
	public bool IsCompleted { get { return mIsCompleted; } }
	public bool HasBegun { get { return mHasBegun; } }
	public AbstractTutorialStep CurrentSubStep { get { return mCurrentSubStep; } }
	public RData CurrentSubStepData { get { return mCurrentSubStepData; } }

	/// <summary>The screen the running sub step watches; TutorialArrow stands for none.</summary>
	public virtual EScreen CurrentMonitoredScreen
	{
		get { return mCurrentSubStep != null ? mCurrentSubStep.CurrentMonitoredScreen : EScreen.TutorialArrow; }
	}

	public ETutorialStep GetCurrentSubStep()
	{
		return mCurrentSubStep != null ? mCurrentSubStep.GetCurrentSubStep() : TutorialStep;
	}

	public ETutorialStep GetCurrentMainStep()
	{
		return TutorialStep;
	}

	public virtual MissionData GetCurrentMissionData()
	{
		return mCurrentSubStep != null ? mCurrentSubStep.GetCurrentMissionData() : null;
	}
	#endregion

	#region Life cycle
	public virtual void Init()
	{
		mHasBegun = false;
		mIsCompleted = false;
		mNextSubStepIndex = -1;
		mTotalSubStep = SubStepList != null ? SubStepList.Length : 0;
		if (PreloadAllSubsteps && mTotalSubStep > 0)
		{
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadAllTutorialSubStep());
		}
		else
		{
			OnInitializationCompleted();
		}
	}

	protected IEnumerator LoadAllTutorialSubStep()
	{
		for (int i = 0; i < SubStepList.Length; i++)
		{
			if (!SubStepList[i].IsLoaded)
			{
				yield return SubStepList[i].Load();
			}
		}
		OnInitializationCompleted();
	}

	protected void OnInitializationCompleted()
	{
		if (OnTutorialStepInitialized != null)
		{
			OnTutorialStepInitialized();
		}
	}

	public virtual void Begin(bool aReset = false)
	{
		mHasBegun = true;
	}

	public virtual void Complete()
	{
		if (!mIsCompleted)
		{
			OnStepCompleted();
		}
	}

	protected virtual void OnStepCompleted()
	{
		mIsCompleted = true;
		ClearLastSubStep();
		if (m_HideDialogOnStepCompleted && MonoSingleton<DialogManager>.IsInstantiated)
		{
			MonoSingleton<DialogManager>.Instance.HideDialog();
		}
		if (OnTutorialStepCompleted != null)
		{
			OnTutorialStepCompleted();
		}
	}

	public virtual void Reset()
	{
		OnDoReset();
		if (OnTutorialStepReset != null)
		{
			OnTutorialStepReset();
		}
	}

	protected virtual void OnDoReset()
	{
		ClearLastSubStep();
		mNextSubStepIndex = -1;
		mHasBegun = false;
		mIsCompleted = false;
	}

	public virtual void Dispose()
	{
		ClearLastSubStep();
	}
	#endregion

	#region Dialog
	/// <summary>The dialog stays shown once read; the step hides it (see m_HideDialogOnStepCompleted).</summary>
	protected void ShowDialog()
	{
		MonoSingleton<DialogManager>.Instance.ShowDialog(mDialogList, OnDialogCompleted, OnDialogDisplayCompleted, false);
	}

	protected virtual void OnDialogCompleted()
	{
	}

	protected virtual void OnDialogDisplayCompleted()
	{
	}
	#endregion

	#region Sub steps
	public virtual void PlayNextSubStep()
	{
		ClearLastSubStep();
		if (mNextSubStepIndex < mTotalSubStep - 1)
		{
			mNextSubStepIndex++;
			mCurrentSubStepData = SubStepList[mNextSubStepIndex];
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(LoadCurrentSubStep());
		}
		else
		{
			Complete();
		}
	}

	protected virtual IEnumerator LoadCurrentSubStep()
	{
		RData lData = mCurrentSubStepData;
		if (!lData.IsLoaded)
		{
			yield return lData.Load();
		}
		// Another sub step was asked for while this one loaded.
		if (lData != mCurrentSubStepData)
		{
			yield break;
		}
		mCurrentSubStep = lData.target as AbstractTutorialStep;
		mCurrentSubStep.OnTutorialStepCompleted += OnSubStepCompleted;
		mCurrentSubStep.OnTutorialStepInitialized += OnSubStepInitialized;
		mCurrentSubStep.Init();
	}

	private void OnSubStepInitialized()
	{
		if (mCurrentSubStep != null)
		{
			mCurrentSubStep.OnTutorialStepInitialized -= OnSubStepInitialized;
			mCurrentSubStep.Begin(false);
		}
	}

	protected virtual void OnSubStepCompleted()
	{
		PlayNextSubStep();
	}

	protected virtual void ClearLastSubStep()
	{
		if (mCurrentSubStep != null)
		{
			mCurrentSubStep.OnTutorialStepCompleted -= OnSubStepCompleted;
			mCurrentSubStep.OnTutorialStepInitialized -= OnSubStepInitialized;
			mCurrentSubStep.Dispose();
			mCurrentSubStep = null;
		}
	}
	#endregion
}
