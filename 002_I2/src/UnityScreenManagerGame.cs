/*
 * Runs level changes and screen navigation on top of ScreenManager, and records where the player
 * has been so back navigation can return there. ChangeLevel pushes the current level, with any
 * open main screen, onto a shared navigation stack. It then runs a coroutine that hides screens,
 * forces memory cleanup, loads the target scene and can reopen a saved screen. ChangeScreen loads
 * a screen and, once it is loaded, pushes the previous main screen onto the same stack and records
 * the new one. GoBack and GoToPreviousScene pop that stack, while widget and transition screens
 * are tracked apart from it.
 */
#define ENABLE_CRITTERCISM

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;

public class UnityScreenManagerGame : FrimaEngine.MonoSingleton<UnityScreenManagerGame> {

	/// <summary>
	/// Delay after the transition screen is up and the empty scene is loaded, so the show animation
	/// can end before screens are hidden.
	/// </summary>
	private const float WAIT_TRANSITION_ANIM_TIME = 0.3f;

	/// <summary>
	/// Set by ChangeLevel before loading starts, so during a load it already names the target
	/// level; NONE makes AddCurrentLevelToStack push nothing.
	/// </summary>
	private EScene mCurrentLevel;
	/// <summary>
	/// True only after map FX pools were pre-pooled; the next level change removes those pools and
	/// clears it.
	/// </summary>
	private bool m_IsInWorldMap = false;

	/// <summary>
	/// Holds LevelInfo and ScreenInfo entries mixed; the back methods treat anything that is not a
	/// ScreenInfo as a LevelInfo.
	/// </summary>
	private List<object> mNavigationStack = new List<object>();
	/// <summary>
	/// Widgets opened through ShowWidgetScreen; these never enter the navigation stack.
	/// </summary>
	private List<FrimaEngine.UIScreen> mWidgetScreenList = new List<FrimaEngine.UIScreen>();

	/// <summary>
	/// The main screen; null when none is open, which stops it being pushed or hidden.
	/// </summary>
	private FrimaEngine.UIScreen mCurrentScreenInstance;
	private FrimaEngine.UIScreen mCurrentTransitionScreenInstance;

	/// <summary>
	/// Type and params of the main screen, copied into stack entries; FadeTransition is the value
	/// after a reset.
	/// </summary>
	private EScreen mCurrentScreenType;
	private object[] mCurrentScreenParams;

	/// <summary>
	/// True from a ChangeScreen call until its screen is stored; both back methods return at once
	/// while it is set.
	/// </summary>
	private bool mCurrentlyNavigating = false;

	/// <summary>
	/// Set only on the transition path and cleared once ShowScreenWhenLevelLoadDone has opened it.
	/// </summary>
	private ScreenInfo mScreenToShowOnTransitionDone;

	/// <summary>
	/// Stays -1 until the first OnLevelWasLoaded call.
	/// </summary>
	private int m_LastLevelLoadedIndex = -1;

	public event System.Action<int> OnLevelLoadDone;

	protected override void Init(){
	}

	public EScene CurrentLevel{
		get{return mCurrentLevel;}
	}

	public int LastLevelLoadedIndex{
		get{return m_LastLevelLoadedIndex;}
	}

	/// <summary>
	/// Example: from level Shop with screen X open, ChangeLevel(WorldMap) clears the stack, then
	/// pushes LevelInfo(Shop, ScreenInfo(X)), so the stack holds only the level just left.
	/// </summary>
	public void ChangeLevel(EScene aLevel, bool aUseTransition = true, ScreenInfo aOpenedScreenInfo = null, bool aCanBack = true
							, bool aHideOnlyWidgets = false, bool aSaveMainScreen = true){

		// Reported under the outgoing level's name, before mCurrentLevel is overwritten.
		if(FrimaEngine.MonoSingleton<FrameRateProfiler>.IsInstantiated){
			FrimaEngine.MonoSingleton<FrameRateProfiler>.Instance.ReportSampledData(mCurrentLevel.ToString());
		}

		if(aLevel != EScene.EmptyScene){
			FrimaEngine.MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs
				(FrimaEngine.MonoSingleton<CrittercismManager>.Instance.m_UILoadingBC + aLevel.ToString());
		}

		if(aLevel == EScene.WorldMap){
			mNavigationStack.Clear();
		}

		if(aCanBack){
			AddCurrentLevelToStack();
		}

		mCurrentLevel = aLevel;

		if(aUseTransition){
			StartCoroutine(ChangeLevelWithTransitionAsync(aLevel, aOpenedScreenInfo, aHideOnlyWidgets, aSaveMainScreen));
		}else{
			StartCoroutine(ChangeLevelWithoutTransitionAsync(aLevel, aOpenedScreenInfo));
		}
	}

	/// <summary>
	/// The default transition screen stays up after this routine ends; HideTransition is the method
	/// that removes it.
	/// </summary>
	private IEnumerator ChangeLevelWithTransitionAsync(EScene aLevel, ScreenInfo aOpenedScreenInfo, bool aHideOnlyWidgets, bool aSaveMainScreen){

		yield return StartCoroutine(ChangeLevelWithTransition(EScene.EmptyScene));

		//wait for the screen animation to end
		yield return new WaitForSeconds(WAIT_TRANSITION_ANIM_TIME);

		if(m_IsInWorldMap){
			m_IsInWorldMap = false;
			FrimaEngine.MonoSingleton<FXManager>.Instance.RemoveMapFXPools();
		}

		// Hide routines are started without waiting, so they run alongside the rest; when only
		// widgets are hidden, the main screen stays visible but is still forgotten below.
		if(aHideOnlyWidgets){
			StartCoroutine(HideAllWidgets());
		}else{
			if(mCurrentScreenInstance != null) HideCurrentScreen();
			StartCoroutine(HideAllScreens());
		}

		// Clears main screen references so the next ChangeScreen neither pushes nor hides the old
		// screen.
		ResetCurrentScreenInfo();

		yield return StartCoroutine(ApplicationManager.ForceMemoryCleanup());

		if(aLevel == EScene.WorldMap){
			yield return StartCoroutine(FrimaEngine.MonoSingleton<FXManager>.Instance.PrePoolMapFX());
			m_IsInWorldMap = true;
		}

		yield return ScreenManager.Instance.ChangeLevelWithoutTransition(ESceneMap.Value[aLevel]);

		yield return StartCoroutine(ApplicationManager.ForceMemoryCleanup());

		// When aSaveMainScreen is false the saved screen is dropped and no screen is opened.
		if(aOpenedScreenInfo != null && aSaveMainScreen){
			mScreenToShowOnTransitionDone = aOpenedScreenInfo;
			ShowScreenWhenLevelLoadDone(0);
		}

		if(FrimaEngine.MonoSingleton<FrameRateProfiler>.IsInstantiated){
			FrimaEngine.MonoSingleton<FrameRateProfiler>.Instance.StartSampling();
		}
	}

	/// <summary>
	/// Same sequence as the transition path, but screens are hidden first and waited on, and the
	/// empty scene loads without a transition screen.
	/// </summary>
	private IEnumerator ChangeLevelWithoutTransitionAsync(EScene aLevel, ScreenInfo aOpenedScreenInfo){

		yield return StartCoroutine(HideAllScreens());
		ResetCurrentScreenInfo();

		yield return ScreenManager.Instance.ChangeLevelWithoutTransition(ESceneMap.Value[EScene.EmptyScene]);

		if(m_IsInWorldMap){
			m_IsInWorldMap = false;
			FrimaEngine.MonoSingleton<FXManager>.Instance.RemoveMapFXPools();
		}

		yield return StartCoroutine(ApplicationManager.ForceMemoryCleanup());

		if(aLevel == EScene.WorldMap){
			yield return StartCoroutine(FrimaEngine.MonoSingleton<FXManager>.Instance.PrePoolMapFX());
			m_IsInWorldMap = true;
		}

		yield return ScreenManager.Instance.ChangeLevelWithoutTransition(ESceneMap.Value[aLevel]);

		yield return StartCoroutine(ApplicationManager.ForceMemoryCleanup());

		// Reopened through ChangeScreen with aCanBack left true.
		if(aOpenedScreenInfo != null){
			yield return ChangeScreen(aOpenedScreenInfo.ScreenType, aOpenedScreenInfo.ScreenParams);
		}

		if(FrimaEngine.MonoSingleton<FrameRateProfiler>.IsInstantiated){
			FrimaEngine.MonoSingleton<FrameRateProfiler>.Instance.StartSampling();
		}
	}

	/// <summary>
	/// Here only called with EmptyScene, as a blank scene to sit behind the transition screen.
	/// </summary>
	private IEnumerator ChangeLevelWithTransition(EScene aLevel){

		//show the screen transition
		yield return ScreenManager.Instance.ShowScreen(ScreenManager.Instance.m_DefaultTransitionScreen);

		//pre-load the new scene in background
		yield return ScreenManager.Instance.ChangeLevelWithoutTransition(ESceneMap.Value[aLevel]);
	}

	public void HideTransition(){
		if(ScreenManager.Instance.ContainsScreen(ScreenManager.Instance.m_DefaultTransitionScreen)){
			ScreenManager.Instance.HideScreen(ScreenManager.Instance.m_DefaultTransitionScreen);
		}

		// Drops profiler samples gathered so far.
		if(FrimaEngine.MonoSingleton<FrameRateProfiler>.IsInstantiated){
			FrimaEngine.MonoSingleton<FrameRateProfiler>.Instance.SampledData.ResetSampledData();
		}
	}

	/// <summary>
	/// Returns the list itself, so changes made by callers alter navigation.
	/// </summary>
	public List<object> GetNavigationStack(){
		return mNavigationStack;
	}

	/// <summary>
	/// aLevelID is ignored; mScreenToShowOnTransitionDone must be set before this runs.
	/// </summary>
	private void ShowScreenWhenLevelLoadDone(int aLevelID){
		ChangeScreen(mScreenToShowOnTransitionDone.ScreenType, mScreenToShowOnTransitionDone.ScreenParams);
		mScreenToShowOnTransitionDone = null;
	}

	/// <summary>
	/// Unity message sent after a scene loads; index 1 never raises OnLevelLoadDone.
	/// </summary>
	private void OnLevelWasLoaded(int aLevelID){
		m_LastLevelLoadedIndex = aLevelID;

		if(aLevelID != 1 && OnLevelLoadDone != null){
			OnLevelLoadDone(aLevelID);
		}
	}

	//To screen navigation
	public Coroutine<FrimaEngine.UIScreen> ChangeScreen(EScreen aScreen, object aParams = null, bool aCanBack = true){
		return ChangeScreen(EScreenMap.Value[aScreen].m_Screen, aScreen, aParams, aCanBack);
	}

	/// <summary>
	/// The returned coroutine finishes only after WaitAndStoreScreen has stored the loaded screen.
	/// </summary>
	public Coroutine<FrimaEngine.UIScreen> ChangeScreen(RData aScreen, EScreen aScreenType, object aParams = null, bool aCanBack = true){

		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(MonoSingleton<CrittercismManager>.Instance.m_SceneBC + aScreenType);

		mCurrentlyNavigating = true;

		Coroutine<FrimaEngine.UIScreen> aLoadLevelRoutine = ScreenManager.Instance.ShowAndGetScreen(aScreen, aParams);
		aLoadLevelRoutine = this.StartCoroutine<FrimaEngine.UIScreen>(WaitAndStoreScreen(aLoadLevelRoutine, aScreenType, aParams, aCanBack));

		return aLoadLevelRoutine;
	}

	/// <summary>
	/// aParams must be null or an object[], since it is cast to object[] when stored.
	/// </summary>
	private IEnumerator WaitAndStoreScreen(Coroutine<FrimaEngine.UIScreen> aScreenLoader, EScreen aScreenType, object aParams = null, bool aCanBack = true){

		yield return aScreenLoader.coroutine;

		// The old screen is pushed before it is hidden, so GoBack can reopen it with its params.
		if(mCurrentScreenInstance != null){
			if(aCanBack){
				AddCurrentScreenToStack();
			}
			
			ScreenManager.Instance.HideScreen(mCurrentScreenInstance);
		}

		mCurrentScreenType = aScreenType;
		mCurrentScreenInstance = aScreenLoader.Value;

		mCurrentScreenParams = (object[]) aParams;

		mCurrentlyNavigating = false;

		// The last yield hands out the loaded screen as this routine's result.
		yield return aScreenLoader.Value;
	}

	/// <summary>
	/// A main screen open on the level is saved with it, so returning to the level reopens that
	/// screen.
	/// </summary>
	private void AddCurrentLevelToStack(){
		if(mCurrentLevel != EScene.NONE){

			ScreenInfo aOpenedScreenInfo = null;

			if(mCurrentScreenInstance != null){
				aOpenedScreenInfo = new ScreenInfo(mCurrentScreenType, mCurrentScreenParams);
			}

			LevelInfo aNavigationLevel = new LevelInfo(mCurrentLevel, aOpenedScreenInfo);
			mNavigationStack.Add(aNavigationLevel);
		}
	}

	private void AddCurrentScreenToStack(){
		if(mCurrentScreenInstance != null){
			ScreenInfo aNavigationScreen = new ScreenInfo(mCurrentScreenType, mCurrentScreenParams);
			mNavigationStack.Add(aNavigationScreen);
		}
	}

	/// <summary>
	/// Reset all navigation infos and navigation stack
	/// </summary>
	public void ResetAllInfo(){
		// The navigation stack is left as is here; ClearNavigationStack also empties it.
		ResetCurrentScreenInfo();
		mCurrentLevel = EScene.NONE;
	}

	public void ResetCurrentScreenInfo(){
		mCurrentScreenType = EScreen.FadeTransition;
		mCurrentScreenParams = null;
		mCurrentScreenInstance = null;
	}

	/// <summary>
	/// Changes to a default screen (WorldMap)
	/// </summary>
	private void GotoDefaultScreen(){
		// ChangeLevel(WorldMap) then clears the stack and pushes the current level.
		if(mCurrentScreenInstance) HideCurrentScreen();
		ChangeLevel(EScene.WorldMap);
	}

	/// <summary>
	/// Goes back to the last screen registered on navigation stack
	/// </summary>
	public void GoToPreviousScene(bool aHideWidgets = true){

		// Walks the stack from the top, popping ScreenInfo entries and hiding their screens, and
		// popping level entries that match the current level. It changes to the first different
		// level without pushing. Example: stack [A, screen S, B] with current level B: B is popped
		// and skipped, S hidden, then ChangeLevel(A).
		if(mCurrentlyNavigating) return;

		bool aLevelChanged = false;

		for(int i = mNavigationStack.Count - 1; i >= 0; --i){

			object aInfo = mNavigationStack[i];

			if(aInfo is ScreenInfo){
				mNavigationStack.RemoveAt(i);

				ScreenInfo aNavigationScreen = (ScreenInfo) aInfo;
				ScreenManager.Instance.HideScreen(EScreenMap.Value[aNavigationScreen.ScreenType].m_Screen);
			}else{

				if(mCurrentScreenInstance) HideCurrentScreen();

				mNavigationStack.RemoveAt(i);

				LevelInfo aNavigationLevel = (LevelInfo) aInfo;
				if(aNavigationLevel.Level == mCurrentLevel) continue;

				aLevelChanged = true;

				ChangeLevel(aNavigationLevel.Level, true, aNavigationLevel.OpenedScreenInfo, false, false, true);

				return;
			}
		}

		// Reached when the stack held no level other than the current one.
		if(aLevelChanged == false){
			GotoDefaultScreen();
		}
	}

	/// <summary>
	/// Only the top entry is used: a ScreenInfo is reopened with aCanBack false, so the screen
	/// being closed is not pushed again.
	/// </summary>
	public void GoBack(bool aHideWidgets = true){

		if(mCurrentlyNavigating) return;

		//go to last stack screen
		if(mNavigationStack.Count > 0){
			int aScreenIndex = mNavigationStack.Count - 1;
			object aInfo = mNavigationStack[aScreenIndex];

			if(aInfo is ScreenInfo){
				mNavigationStack.RemoveAt(aScreenIndex);

				ScreenInfo aNavigationScreen = (ScreenInfo) aInfo;
				ChangeScreen(aNavigationScreen.ScreenType, aNavigationScreen.ScreenParams, false);

			}else if(mCurrentScreenInstance){
				HideCurrentScreen();
			}else{
				mNavigationStack.RemoveAt(aScreenIndex);

				LevelInfo aNavigationLevel = (LevelInfo) aInfo;
				ChangeLevel(aNavigationLevel.Level, true, aNavigationLevel.OpenedScreenInfo, false, false, true);
			}
		}else{
			GotoDefaultScreen();
		}
	}

	public void ClearNavigationStack(){
		if(mCurrentScreenInstance != null){
			// Hidden before ResetAllInfo drops the reference to it.
			ScreenManager.Instance.HideScreen(mCurrentScreenInstance);
		}

		ResetAllInfo();
		mNavigationStack.Clear();
	}

	//Widgets
	public Coroutine<FrimaEngine.UIScreen> ShowWidgetScreen(EScreen aScreen, object aParams = null){

		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs
			(MonoSingleton<CrittercismManager>.Instance.m_UILoadingBC + " Show");

		RData aScreenInfo = EScreenMap.Value[aScreen].m_Screen;
		return ShowWidgetScreen(aScreenInfo, aParams);
	}

	public Coroutine<FrimaEngine.UIScreen> ShowWidgetScreen(EScreen aScreen, object aParam1, object aParam2){

		// Two params are packed into one object[].
		return ShowWidgetScreen(aScreen, new object[] { aParam1, aParam2 });
	}

	public Coroutine<FrimaEngine.UIScreen> ShowWidgetScreen(RData aScreen, object aParams = null){

		Coroutine<FrimaEngine.UIScreen> aLoadLevelRoutine = ScreenManager.Instance.ShowAndGetScreen(aScreen, aParams);
		Coroutine<FrimaEngine.UIScreen> aWaitAndStoreRoutine = this.StartCoroutine<FrimaEngine.UIScreen>(WaitAndStoreWidgetScreen(aLoadLevelRoutine));

		return aWaitAndStoreRoutine;
	}

	/// <summary>
	/// Only one transition screen is tracked; a new one replaces the reference without hiding the
	/// old one.
	/// </summary>
	public Coroutine<FrimaEngine.UIScreen> ShowTransitionScreen(RData aScreen, object aParams = null){

		Coroutine<FrimaEngine.UIScreen> aLoadLevelRoutine = ScreenManager.Instance.ShowAndGetScreen(aScreen, aParams);
		Coroutine<FrimaEngine.UIScreen> aWaitAndStoreRoutine = this.StartCoroutine<FrimaEngine.UIScreen>(WaitAndStoreTransitionScreen(aLoadLevelRoutine));

		return aWaitAndStoreRoutine;
	}

	private IEnumerator WaitAndStoreWidgetScreen(Coroutine<FrimaEngine.UIScreen> aScreenLoader){

		yield return aScreenLoader.coroutine;

		// A screen that failed to load is not added to the list.
		if(aScreenLoader.Value != null){
			mWidgetScreenList.Add(aScreenLoader.Value);

			yield return aScreenLoader.Value;
		}
	}

	private IEnumerator WaitAndStoreTransitionScreen(Coroutine<FrimaEngine.UIScreen> aScreenLoader){

		yield return aScreenLoader.coroutine;

		mCurrentTransitionScreenInstance = aScreenLoader.Value;
	}

	//Hide
	public void HideWidgetScreen(EScreen aScreen){
		// Nothing happens if the screen is not currently loaded.
		FrimaEngine.UIScreen aLevelInstance = ScreenManager.Instance.GetScreen(EScreenMap.Value[aScreen].m_Screen);
		if(aLevelInstance != null) HideWidgetScreen(aLevelInstance);
	}

	public void HideWidgetScreen(RData aScreen){
		FrimaEngine.UIScreen aLevelInstance = ScreenManager.Instance.GetScreen(aScreen);
		if(aLevelInstance != null) HideWidgetScreen(aLevelInstance);
	}

	public void HideWidgetScreen(FrimaEngine.UIScreen aScreen){

		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs
			(MonoSingleton<CrittercismManager>.Instance.m_UILoadingBC + " Hide");

		// With an out animation, hiding is deferred to OnAnimationOutDone; in both cases the
		// widget leaves the list at once.
		LegoNexScreenAnimator aScreenAnimator = aScreen.gameObject.GetComponent<LegoNexScreenAnimator>();
		if(aScreenAnimator != null && aScreenAnimator.m_AnimationOut != null){
			aScreenAnimator.PlayAnimOut(OnAnimationOutDone);
		}else{
			ScreenManager.Instance.HideScreen(aScreen);
		}

		mWidgetScreenList.Remove(aScreen);
	}

	public void HideTransitiontScreen(){

		MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs
			(MonoSingleton<CrittercismManager>.Instance.m_UILoadingBC + " Hide");

		if(mCurrentTransitionScreenInstance != null){
			LegoNexScreenAnimator aScreenAnimator = mCurrentTransitionScreenInstance.gameObject.GetComponent<LegoNexScreenAnimator>();
			if(aScreenAnimator != null && aScreenAnimator.m_AnimationOut != null){
				aScreenAnimator.PlayAnimOut(OnAnimationOutDone);
			}else{
				ScreenManager.Instance.HideScreen(mCurrentTransitionScreenInstance);
			}

			// Cleared right away, even while the out animation is still playing.
			mCurrentTransitionScreenInstance = null;
		}
	}

	private void OnAnimationOutDone(FrimaEngine.UIScreen aScreen){
		ScreenManager.Instance.HideScreen(aScreen);
	}

	/// <summary>
	/// Callers check that a main screen exists, since the field is passed to HideScreen unchecked.
	/// </summary>
	public void HideCurrentScreen(){

		ScreenManager.Instance.HideScreen(mCurrentScreenInstance);

		mCurrentScreenType = EScreen.FadeTransition;
		mCurrentScreenParams = null;
		mCurrentScreenInstance = null;
	}

	public IEnumerator HideAllWidgets(){

		// Each hide is waited on and entries are removed from the front until the list is empty.
		while(mWidgetScreenList.Count > 0){
			yield return ScreenManager.Instance.HideScreen(mWidgetScreenList[0]);
			mWidgetScreenList.RemoveAt(0);
		}
	}

	public IEnumerator HideAllScreens(){

		while(mWidgetScreenList.Count > 0){
			// Null entries are skipped but still removed, so the loop always ends.
			if(mWidgetScreenList[0] != null){
				yield return ScreenManager.Instance.HideScreen(mWidgetScreenList[0]);
			}

			mWidgetScreenList.RemoveAt(0);
		}

		if(mCurrentScreenInstance != null){
			yield return ScreenManager.Instance.HideScreen(mCurrentScreenInstance);

			mCurrentScreenType = EScreen.FadeTransition;
			mCurrentScreenParams = null;
			mCurrentScreenInstance = null;
		}
	}
}
