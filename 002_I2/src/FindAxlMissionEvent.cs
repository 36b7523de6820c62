/*
 * Cut-scene mission event in which Clay walks up to Axl and a dialog plays. Load starts a
 * coroutine that unlocks Axl and hides every combat knight. It then loads and spawns Clay and Axl
 * at fixed world positions, each with its knight script and max-priority cut-scene crowd control,
 * points the camera at Axl and calls LoadDone. Run walks Clay toward Axl while Axl tracks him.
 * Arrival opens the dialog, and closing it ends the event, which destroys both spawned characters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;
using FrimaTools;

public class FindAxlMissionEvent : MissionEvent
{
    private CutSceneController mClay;
    private CutSceneController mAxl;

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
        MonoSingleton<ProgressionManager>.Instance.UnlockCharacter(EKnightType.Axl);

        for (int i = 0; i < aKnightList.Count; i++)
        {
            aKnightList[i].gameObject.SetActive(false);
        }

        RData aKnightVisual = EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference;

        // The load is yielded on so that target is filled before it is read.
        yield return aKnightVisual.Load();
        GameObject aClayGameObject = (GameObject)aKnightVisual.target;
        aKnightVisual.Dispose();

        // Clay spawns at (-180,0,-15) and Axl at (-205,0,-15). Clay later walks to (-198,0,-15),
        // which is 7 units from Axl along x after covering 18 units.
        Vector3 aSpawnPosition = new Vector3(-180, 0, -15);
        aClayGameObject = (GameObject)Instantiate(aClayGameObject, aSpawnPosition, Quaternion.LookRotation(-Vector3.left));
        // Clay is first spawned facing +x, and this LookAt turns him toward -x, the side Axl is
        // on.
        aClayGameObject.transform.LookAt(new Vector3(aClayGameObject.transform.position.x - 1.0f, aClayGameObject.transform.position.y, aClayGameObject.transform.position.z));
        // The knight script is added so that the KnightController fetched on the next line exists,
        // and it is then held under max-priority cut-scene crowd control.
        aClayGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Clay).CharacterScriptClass);
        aClayGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX));
        mClay = aClayGameObject.gameObject.AddComponent<CutSceneController>();

        aKnightVisual = EKnightMap.GetKnightData(EKnightType.Axl).m_VisualReference;

        yield return aKnightVisual.Load();
        GameObject aAxlGameObject = (GameObject)aKnightVisual.target;
        aKnightVisual.Dispose();

        Vector3 aSpawnPosition2 = new Vector3(-205, 0, -15);
        aAxlGameObject = (GameObject)Instantiate(aAxlGameObject, aSpawnPosition2, Quaternion.LookRotation(-Vector3.left));
        aAxlGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Axl).CharacterScriptClass);
        aAxlGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX));
        mAxl = (CutSceneController)aAxlGameObject.AddComponent<CutSceneController>();

        // The camera follows Axl's root transform directly, not a CharacterVisualReference camera
        // target.
        StartCam(aAxlGameObject.transform);

        LoadDone();
    }

    public override void Run()
    {
        mClay.OnPositionReached += OnClayReachedPosition;
        mClay.MoveToPosition(new Vector3(-198, 0, -15));
        mAxl.LookAtThat(mClay.gameObject);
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
        mAxl.StopLooking();
        Destroy(mClay.gameObject);
        Destroy(mAxl.gameObject);
        base.EndEvent();
    }
}
