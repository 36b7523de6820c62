/*
 * Stages Jestro's tutorial entrance as a mission event. PrepareCutScene loads his data if needed,
 * spawns him at mStartPosition under a CutSceneController with his Jestro behaviour off, cancels
 * any active power, and after a frame calls LoadDone. LoadDone hides the combat HUD, aims the
 * camera at him and calls Run. Run walks him to mMoveToPosition, and on arrival a dialog opens
 * that also triggers a minion summon. Whichever of the dialog and the summon finishes second sends
 * him back to mStartPosition, where he is destroyed and the HUD returns.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TutorialJestroIntroEvent : MissionEvent {

    public RData JestroData;

    /// <summary>
    /// Jestro enters from and leaves to mStartPosition and stops at mMoveToPosition, 20 units
    /// further along x (-110 to -90).
    /// </summary>
    Vector3 mStartPosition = new Vector3(-110, 0, -14f);
    Vector3 mMoveToPosition = new Vector3(-90, 0, -14f);
    GameObject m_JestroObj;
    CutSceneController mJestroCutsceneController;

    /// <summary>
    /// These flags join the dialog and the minion spawn. Each finishing callback sets its own flag
    /// and checks the other, so the exit starts once both are set, in either order.
    /// </summary>
    bool mIsDialogComplete = false;
    bool mIsMinionsSpawnComplete = false;

    public override void Launch()
    {
        Load();
    }

    public override void Load()
    {
        base.Load();
        StartCoroutine(PrepareCutScene());
    }

    IEnumerator PrepareCutScene()
    {
        if(!JestroData.IsLoaded)
        {
            // Yielding the load suspends until the data is ready. Data that is already loaded
            // skips this step.
            yield return JestroData.Load();
        }

        m_JestroObj = Instantiate(JestroData.target) as GameObject;
        JestroData.Dispose();

        mJestroCutsceneController = m_JestroObj.AddComponent<CutSceneController>();
        m_JestroObj.SetActive(true);
        m_JestroObj.transform.position = mStartPosition;
        Jestro jestroControler = m_JestroObj.GetComponent<Jestro>();
        if (jestroControler != null)
        {
            jestroControler.enabled = false;
        }

        MonoSingleton<PowerActivationManager>.Instance.CancelAllPower();
        MonoSingleton<PowerActivationManager>.Instance.EndPower();

        // Let the scene be loaded
        yield return new WaitForEndOfFrame();

        LoadDone();
    }

    public override void Run()
    {
        // OnJestroAppear removes itself, so the later exit move does not reopen the dialog.
        mJestroCutsceneController.OnPositionReached += OnJestroAppear;
        mJestroCutsceneController.MoveToPosition(mMoveToPosition);
    }

    private void OnJestroAppear()
    {
        mJestroCutsceneController.OnPositionReached -= OnJestroAppear;
        // The second callback fires when the dialog finishes and the third starts the minion
        // summon.
        MonoSingleton<DialogManager>.Instance.ShowDialog(m_DialogList, OnJestroDialogCompleted, OnJestroSummonMinions);
    }

    public override void LoadDone()
    { 
        ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen).gameObject.SetActive(false);
        StartCam(m_JestroObj.GetComponent<JestroVisualReference>().m_CamTarget);
        Run();
    }

    private void OnJestroDialogCompleted()
    {
        mIsDialogComplete = true;
        if(mIsMinionsSpawnComplete)
        {
            MoveJestroAwayFromBattle();
        }
    }

    private void OnJestroSummonMinions()
    {
        StartCoroutine(JestroSummonMinions());
    }

    private IEnumerator JestroSummonMinions()
    {
        // Three frames pass after enemy spawning resumes, and only then is the battle resumed,
        // paused and the spawn flag set.
        MonoSingleton<EnemySpawnManager>.Instance.ResumeEnemySpawning();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        MonoSingleton<CombatManager>.Instance.ResumeBattle();
        MonoSingleton<CombatManager>.Instance.PauseBattle();
        mIsMinionsSpawnComplete = true;
        if(mIsDialogComplete)
        {
            MoveJestroAwayFromBattle();
        }
    }

    private void MoveJestroAwayFromBattle()
    {
        // The camera returns to the current combat zone before Jestro leaves.
        MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().StartCamera();
        mJestroCutsceneController.OnPositionReached += OnJestroLeavedBattleField;
        // With gravity off and the collider as a trigger, Jestro neither falls nor physically
        // collides on the way out.
        mJestroCutsceneController.GetComponent<Rigidbody>().useGravity = false;
        mJestroCutsceneController.GetComponent<Collider>().isTrigger = true;
        mJestroCutsceneController.MoveToPosition(mStartPosition);
    }

    private void OnJestroLeavedBattleField()
    {
        mJestroCutsceneController.OnPositionReached -= OnJestroLeavedBattleField;
        EndEvent();
    }

    override protected void EndEvent()
    {
        // This destroys the object holding the controller, which is Jestro's spawned object
        // itself.
        Destroy(mJestroCutsceneController.gameObject);
        mJestroCutsceneController = null;
        
        ScreenManager.Instance.GetScreen(EScreenMap.Value[EScreen.CombatHUD].m_Screen).gameObject.SetActive(true);
        base.EndEvent();
    }
}
