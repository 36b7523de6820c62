/*
 * Cut-scene mission event in which Clay walks up to Aaron and a dialog plays. Load starts a
 * coroutine that unlocks Aaron, hides every combat knight, then loads and spawns Clay ten units
 * from the event center and Aaron at the center. Both are put under max-priority cut-scene crowd
 * control, the camera is pointed at Aaron, and LoadDone is called. Run walks Clay toward Aaron
 * while Aaron turns to track him. Clay's arrival opens the dialog, and closing the dialog ends the
 * event, which destroys both spawned characters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;
using FrimaTools;

public class FindAaronMissionEvent : MissionEvent
{
    private CutSceneController mClay;
    private CutSceneController mAaron;

    private DialogPopup mDialogPopup;

    public override void Launch()
    {
        base.Launch();
    }

    public override void Load()
    {
        // LoadDone is called from the coroutine rather than here, so Run only starts once both
        // characters exist.
        StartCoroutine(PrepareCutScene());
        base.Load();
    }

    IEnumerator PrepareCutScene()
    {
        List<KnightController> aKnightList = MonoSingleton<CombatManager>.Instance.GetKnightList();
        MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Aaron);

        for (int i = 0; i < aKnightList.Count; i++)
        {
            aKnightList[i].gameObject.SetActive(false);
        }

        RData aKnightVisual = EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference;

        // The load is yielded on so that target is filled before it is read.
        yield return aKnightVisual.Load();
        GameObject aClayGameObject = (GameObject)aKnightVisual.target;
        aKnightVisual.Dispose();

        // Subtracting Vector3.left moves along +x. With the center at (0,0,0), Clay appears at
        // (10,0,0) facing +x, and the LookAt on the next line turns him to face -x, back toward
        // the center.
        aClayGameObject = (GameObject)Instantiate(aClayGameObject, m_EventCenter - Vector3.left * 10.0f, Quaternion.LookRotation(-Vector3.left));
        aClayGameObject.transform.LookAt(new Vector3(aClayGameObject.transform.position.x - 1.0f, aClayGameObject.transform.position.y, aClayGameObject.transform.position.z));
        // The knight script from the knight map is added so that the KnightController fetched on
        // the next line exists. It is then crowd-controlled at max priority, the same way Launch
        // treats the player's knight.
        aClayGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Clay).CharacterScriptClass);
        aClayGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX));
        mClay = aClayGameObject.gameObject.AddComponent<CutSceneController>();

        aKnightVisual = EKnightMap.GetKnightData(EKnightType.Aaron).m_VisualReference;

        yield return aKnightVisual.Load();
        GameObject aAaronGameObject = (GameObject)aKnightVisual.target;
        aKnightVisual.Dispose();
        
        aAaronGameObject = (GameObject)Instantiate(aAaronGameObject, m_EventCenter, Quaternion.LookRotation(-Vector3.left));
        aAaronGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Aaron).CharacterScriptClass);
        aAaronGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX));
        mAaron = (CutSceneController)aAaronGameObject.AddComponent<CutSceneController>();

        StartCam(aAaronGameObject.GetComponent<CharacterVisualReference>().m_CamTarget);

        LoadDone();
    }

    public override void Run()
    {
        mClay.OnPositionReached += OnClayReachedPosition;
        // The target is center + (4.5,0,0), so Clay stops 4.5 units from Aaron along x, having
        // covered 5.5 of the 10 units.
        mClay.MoveToPosition(m_EventCenter - Vector3.left * 4.5f);
        mAaron.LookAtThat(mClay.gameObject);
    }

    void OnClayReachedPosition()
    {
        // The handler is removed on arrival so that a later arrival does not open the dialog
        // again.
        mClay.OnPositionReached -= OnClayReachedPosition;
        MonoSingleton<DialogManager>.Instance.ShowDialog(m_DialogList, OnDialogDone, null, true, EDialogDirection.Left);
    }

    void OnDialogDone()
    {
        MonoSingleton<DialogManager>.Instance.HideDialog();
        EndEvent();
    }

    protected override void EndEvent()
    {
        // Looking is stopped before the two cut-scene objects are destroyed.
        mAaron.StopLooking();
        Destroy(mClay.gameObject);
        Destroy(mAaron.gameObject);
        base.EndEvent();
    }
}
