/*
 * Shows and hides one fade transition screen and tracks whether loading tips should appear on it.
 * ShowTransitionWithLoadingTips sets the tips flag before showing. ShowLoadingTips exposes the
 * flag, and it is cleared once a LoadingTransitionScreen is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class LoadingTransitionManager : MonoSingleton<LoadingTransitionManager> 
{
	public List<LocalizationID> mLoadingTipsLocID = new List<LocalizationID>();

	private bool mIsTransitionVisible;
	private bool mShowLoadingTipsOnNextLoadingTransition;
	
	private LoadingTransitionScreen mLoadingScreen;
	
	protected override void Init()
	{
		mIsTransitionVisible = false;
	}
	
	public void ShowTransition()
	{
		// StartCoroutine runs the coroutine up to its first yield right away, so its visibility
		// check reads the flag before the line below sets it, and a call made while the screen is
		// visible skips showing it again.
		StartCoroutine(ShowTransitionCoroutine());

		mIsTransitionVisible = true;

		ScreenManager.OnScreenDestroyed += OnTransitionDone;
	}

	public void ShowTransitionWithLoadingTips()
	{
		mShowLoadingTipsOnNextLoadingTransition = true;
		ShowTransition();
	}
	
	public IEnumerator ShowTransitionCoroutine()
	{
		RData transitionScreenRData =	EScreenMap.Value[EScreen.FadeTransition].m_Screen;
		
		if(! mIsTransitionVisible)
		{
			yield return MonoSingleton<UnityScreenManagerGame>.Instance.ShowTransitionScreen(transitionScreenRData, new object());
			
			mLoadingScreen = ScreenManager.Instance.GetScreen(transitionScreenRData) as LoadingTransitionScreen;
		}
	}
	
	public void HideTransition()
	{
		if(mIsTransitionVisible)
		{
			MonoSingleton<UnityScreenManagerGame>.Instance.HideTransitiontScreen();
			
			mLoadingScreen = null;
			
			mIsTransitionVisible = false;
		}
	}

	void OnTransitionDone(RData aScreenData, UIScreen aScreen)
	{
		if(aScreen is LoadingTransitionScreen)
		{
			mShowLoadingTipsOnNextLoadingTransition = false;
			
			// The handler is removed only when a LoadingTransitionScreen is destroyed; other
			// destroyed screens leave it attached.
			ScreenManager.OnScreenDestroyed -= OnTransitionDone;
		}    
	}

	public bool ShowLoadingTips
	{
		get
		{
			return mShowLoadingTipsOnNextLoadingTransition;
		}
	}

	public string GetRandomLoadingTip()
	{
		// The int overload of Random.Range excludes its maximum, so with 3 tips the index is 0, 1
		// or 2; the list needs at least one entry.
		return mLoadingTipsLocID[Random.Range(0, mLoadingTipsLocID.Count)].Text;
	}
}
