/*
 * Cut-scene mission event in which Clay walks up to Ava and a dialog plays. Load starts a
 * coroutine that hides every combat knight, spawns Clay at a fixed world position under cut-scene
 * crowd control, and spawns Ava from her NPC resource. It then points the camera at Ava and calls
 * LoadDone. Run walks Clay toward Ava while she tracks him. Arrival opens the dialog, and closing
 * it ends the event, which destroys both characters and releases Ava's resource.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FrimaEngine;
using FrimaTools;

public class FindAvaMissionEvent : MissionEvent
{
    private CutSceneController mClay;
    private CutSceneController mAva;

    private DialogPopup mDialogPopup;

    public override void Launch()
    {
        base.Launch();
    }

    public override void Load()
    {
        StartCoroutine(PrepareCutScene());
        base.Load();
    }

    IEnumerator PrepareCutScene()
    {
        List<KnightController> aKnightList = MonoSingleton<CombatManager>.Instance.GetKnightList();

        for (int i = 0; i < aKnightList.Count; i++)
        {
            aKnightList[i].gameObject.SetActive(false);
        }

        RData aKnightVisual = EKnightMap.GetKnightData(EKnightType.Clay).m_VisualReference;

        // The load is yielded on so that target is filled before it is read.
        yield return aKnightVisual.Load();
        GameObject aClayGameObject = (GameObject)aKnightVisual.target;
        aKnightVisual.Dispose();

        // Fixed world positions are used: Clay spawns at (-106,0,-15), Ava at (-119,0,-19), and
        // Clay walks to (-116,0,-17.82), which is about 3.2 units from Ava.
        Vector3 aSpawnPosition = new Vector3(-106, 0, -15);
        aClayGameObject = (GameObject) Instantiate(aClayGameObject, aSpawnPosition, Quaternion.LookRotation(-Vector3.left));
        // Clay is first spawned facing +x, and this LookAt turns him toward -x, the side Ava is
        // on.
        aClayGameObject.transform.LookAt(new Vector3(aClayGameObject.transform.position.x - 1.0f, aClayGameObject.transform.position.y, aClayGameObject.transform.position.z));
        aClayGameObject.AddComponent(EKnightMap.GetKnightData(EKnightType.Clay).CharacterScriptClass);
        aClayGameObject.GetComponent<KnightController>().GetCrowdControlled(new CrowdControlledInfo("CutScene", null, ECrowdControlPriority.MAX));
        mClay = aClayGameObject.gameObject.AddComponent<CutSceneController>();

        // Ava's data is not disposed here; it is released in EndEvent, after her instance has been
        // destroyed.
        yield return ENpc.AVA.GetRData().Load();
        GameObject aAvaGameObject = (GameObject)ENpc.AVA.GetRData().target;

        Vector3 aSpawnPosition2 = new Vector3(-119, 0, -19);
        // Ava gets no knight script and no crowd control, only a CutSceneController. She starts
        // out facing along (0.5,0,0.5), between +x and +z.
        aAvaGameObject = (GameObject)Instantiate(aAvaGameObject, aSpawnPosition2, Quaternion.LookRotation(new Vector3(.5f, 0f, .5f)));
        mAva = aAvaGameObject.gameObject.AddComponent<CutSceneController>();

        StartCam(aAvaGameObject.GetComponent<CharacterVisualReference>().m_CamTarget);

        LoadDone();
    }

    public override void Run()
    {
        mClay.OnPositionReached += OnClayReachedPosition;
        mClay.MoveToPosition(new Vector3(-116, 0, -17.82f));
        mAva.LookAtThat(mClay.gameObject);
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
        mAva.StopLooking();
        Destroy(mClay.gameObject);
        Destroy(mAva.gameObject);
        ENpc.AVA.GetRData().Dispose();
        base.EndEvent();
    }
}
