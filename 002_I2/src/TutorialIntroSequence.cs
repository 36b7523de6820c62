/*
 * Runs the tutorial's opening combat sequence. Play puts the sequence at the player spawn point,
 * parks the CombatCamera at the knight-selector view and reports the pre-spawn step as done.
 * PlayMoveKnights sweeps the camera over the battlefield and starts Deployknight, which hides the
 * controlled knight, switches off its controllers, moves it to KnightStartPos and walks it to the
 * spawn point. The first arrival starts WaitAndEndCutScene, which after m_KnightAnimIntroDuration
 * hands control back and reports the sequence as completed. Play must run before PlayMoveKnights,
 * because mCamera is set only in Play.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TutorialIntroSequence : AbstractIntroSequence {

    /// <summary>
    /// Seconds to wait after the knight arrives before control is handed back.
    /// </summary>
    public float m_KnightAnimIntroDuration = 1.5f;
    public Transform m_KnightSelectorCameraPosition;
    public Transform m_BattleIntroCameraStartPosition;
    public Transform m_BattleIntroCameraEndPosition;

    /// <summary>
    /// Counts arrival callbacks. It is only ever incremented, so only the first arrival ends the
    /// cutscene.
    /// </summary>
    int mNbKnightMoveDone;

    CombatCamera mCamera;
    KnightController m_CurrentKnight;

    public override void Play()
    {
        //Re-position parent because some IntroSequence have a different starting position
        transform.position = CombatManager.Instance.GetPlayerSpawnPoint();
        
        base.Play();

        //Position camera on Fortrex
        Camera camera = Camera.main;
        // The CombatCamera must sit on the parent of the main camera's transform. Otherwise
        // mCamera is null and the next line fails.
        mCamera = camera.transform.parent.GetComponent<CombatCamera>();

        mCamera.SetTransform(m_KnightSelectorCameraPosition);
        NotifyOnPreKnightSpawnSequenceDone();
    }

    public override void PlayMoveKnights()
    {
        MoveCameraToStartPos();
        StartCoroutine(Deployknight());
    }

    private void MoveCameraToStartPos()
    {
        //move camera back to battle field
        mCamera.SetTransform(m_BattleIntroCameraStartPosition);
        CamMoveTo i_camMoveTo = new CamMoveTo(new CamMoveToBase(m_BattleIntroCameraEndPosition, 4f, CAM_PRIORITY.LOW), new CamMoveToBase(m_BattleIntroCameraEndPosition, 3, CAM_PRIORITY.LOW,null));
        mCamera.MoveTo(i_camMoveTo, CAM_PRIORITY.LOW);
    }

    IEnumerator Deployknight()
    {
        m_CurrentKnight = CombatManager.Instance.GetControlledKnight();

        // Put a controller to prevent any inputs
        m_CurrentKnight.gameObject.AddComponent<CutSceneController>();
                
        // The knight stays inactive while its controllers are switched off and it is moved. It
        // reappears at KnightStartPos with only the cutscene controller attached.
        m_CurrentKnight.gameObject.SetActive(false);
        (m_CurrentKnight.gameObject.GetComponent<KnightController>()).enabled = false;
        AIKnightController ai = m_CurrentKnight.gameObject.GetComponent<AIKnightController>();
        // AIKnightController is optional. When it is absent, only the KnightController is
        // disabled.
        if (ai != null)
        {
            ai.enabled = false;
        }
        m_CurrentKnight.transform.position = KnightStartPos.position;
        m_CurrentKnight.gameObject.SetActive(true);

        Vector3 beginFightPos = CombatManager.Instance.GetPlayerSpawnPoint();
        
        //Listen to when Knight is on Destination
        m_CurrentKnight.OnDestinationReached += OnKnightMoveDone;
        m_CurrentKnight.MoveTo(beginFightPos, true);
        
        // These waits run after the move has been started and nothing follows them. They do not
        // delay the walk or the end of the cutscene.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();
    }

    void OnKnightMoveDone()
    {
        mNbKnightMoveDone++;
        if (mNbKnightMoveDone == 1)
        {
            StartCoroutine(WaitAndEndCutScene());
        }
    }

    IEnumerator WaitAndEndCutScene()
    {
        
        yield return new WaitForSeconds(m_KnightAnimIntroDuration);

        m_CurrentKnight.OnDestinationReached -= OnKnightMoveDone;
        
        // Removing the CutSceneController and re-enabling both controllers undoes the setup done
        // in Deployknight.
        GameObject.Destroy(m_CurrentKnight.GetComponent<CutSceneController>());
        (m_CurrentKnight.gameObject.GetComponent<KnightController>()).enabled = true;
        AIKnightController ai = m_CurrentKnight.gameObject.GetComponent<AIKnightController>();
        if (ai != null)
        {
            ai.enabled = true;
        }
        // Input listening is turned on before completion is announced, so the knight is already
        // controllable when listeners react.
        m_CurrentKnight.IsListeningInput = true;
        NotifyOnSequenceCompleted();
        
        
        
    }
}
