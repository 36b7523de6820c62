/*
 * A scripted mission event that spawns the knights Clay and Macy. Load hides the combat knights
 * and loads both characters, then calls LoadDone, which leads to Run. In Run, Clay walks toward
 * Macy, and his arrival starts the dialog. When the dialog ends, Macy is unlocked, both characters
 * are destroyed and the base teardown runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FindMacyMissionEvent : MissionEvent
{
	CutSceneController mClay;
	CutSceneController mMacy;

	DialogPopup mDialogPopup;

	public FindMacyMissionEvent():base()
	{
	}

	override public void Launch()
	{
		base.Launch();
	}

	override public void Load()
	{
		// The spawn coroutine runs on this object, while base.Load starts the VO sound bank load
		// on the CoroutineManager, so the two loads overlap.
		StartCoroutine(PrepareCutScene());
		base.Load();
	}

	/// <summary>
	/// Clay is loaded and spawned first, then Macy. LoadDone comes last, so Run never sees a null
	/// mClay or mMacy.
	/// </summary>
	IEnumerator PrepareCutScene()
	{
		// Hide Knights before event start
		List<KnightController> lKnightList = CombatManager.Instance.GetKnightList();
		for (int i = 0; i < lKnightList.Count; i++)
		{
			lKnightList[i].gameObject.SetActive(false);
		}

		// Load Clay
		FrimaEngine.RData lKnightVisual = EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference;
		yield return lKnightVisual.Load();
		GameObject lClayGameObject = (GameObject)lKnightVisual.target;
		lKnightVisual.Dispose();

		// Clay displacement
		lClayGameObject = (GameObject)GameObject.Instantiate(lClayGameObject, m_EventCenter - Vector3.left * 10, Quaternion.LookRotation(-Vector3.left));
		lClayGameObject.transform.LookAt(lClayGameObject.transform.position - Vector3.right);

		lClayGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Clay).CharacterScriptClass);
		lClayGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene"));
		mClay = lClayGameObject.gameObject.AddComponent<CutSceneController>();

		// Load Macy
		lKnightVisual = EKnightMap.GetKnightData(EKnightType.Macy).m_VisualReference;
		yield return lKnightVisual.Load();
		GameObject lMacyGameObject = (GameObject)lKnightVisual.target;
		lKnightVisual.Dispose();

		lMacyGameObject = (GameObject)GameObject.Instantiate(lMacyGameObject, m_EventCenter, Quaternion.LookRotation(-Vector3.left));
		lMacyGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Macy).CharacterScriptClass);
		lMacyGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene"));

		mMacy = lMacyGameObject.AddComponent<CutSceneController>();

		// Targets the camera at Macy's camera anchor; StartCam replaces both follow targets only
		// when that anchor is not null.
		StartCam(lMacyGameObject.GetComponent<CharacterVisualReference>().m_CamTarget);

		LoadDone();
	}

	override public void Run()
	{
		mClay.OnPositionReached += OnClayReachedPosition;
		// This is 4.5 units along +x, so Clay walks from x+10 to x+4.5 and stops short of Macy,
		// who stands at the center.
		mClay.MoveToPosition(m_EventCenter - Vector3.left * 4.5f);
		mMacy.LookAtThat(mClay.gameObject);
	}

	private void OnClayReachedPosition()
	{
		// Unsubscribed first, so a later arrival event cannot open the dialog a second time.
		mClay.OnPositionReached -= OnClayReachedPosition;
		DialogManager.Instance.ShowDialog(m_DialogList, OnDialogDone, null, true, EDialogDirection.Left);
	}

	private void OnDialogDone()
	{
		DialogManager.Instance.HideDialog();
		EndEvent();
	}

	/// <summary>
	/// Macy is unlocked before the cutscene objects are destroyed; base.EndEvent then resumes
	/// battle, resets the camera, clears powers and raises OnEventDone.
	/// </summary>
	override protected void EndEvent()
	{
		ProgressionManager.Instance.UnlockCharacter(EKnightType.Macy);

		mMacy.StopLooking();

		Destroy(mClay.gameObject);
		Destroy(mMacy.gameObject);

		base.EndEvent();
	}
}
