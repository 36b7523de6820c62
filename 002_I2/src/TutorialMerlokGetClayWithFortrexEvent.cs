/*
 * Scripts the tutorial cutscene in which the Fortrex arrives and takes the controlled knight
 * aboard. PrepareCutScene loads the Fortrex data if needed, makes the knight weightless with
 * trigger colliders and no selection effect, and places StartPos FortrexSpawnDistance behind it on
 * x. LoadDone hides the combat HUD, pauses the battle and shows a dialog that calls Run when it
 * completes. Run spawns the Fortrex and fades a rolling sound. After the door opens, the knight
 * walks to the bridge point and then to the spawn point, and the event ends; each handler
 * unsubscribes itself before moving on.
 */
using System.Collections;
using System.Collections.Generic;
using FrimaEngine;
using UnityEngine;

public class TutorialMerlokGetClayWithFortrexEvent : MissionEvent {

    public RData FortrexData;
    /// <summary>
    /// Only y and z are kept from this value. PrepareCutScene overwrites x from the knight's
    /// position.
    /// </summary>
    public Vector3 StartPos = new Vector3(0, 0, -14f);
    public float FortrexSpawnDistance = 15;

    GameObject mFortrex;
    CombatIntroFortrex mCombatFortex;
    KnightController mClay;
    CutSceneController mClayCutSceneController;
    DialogPopup mDialogPopup;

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
        if(!FortrexData.IsLoaded)
        {
            yield return FortrexData.Load();
        }

        mClay = CombatManager.Instance.GetControlledKnight();
        mClay.GetComponent<Rigidbody>().useGravity = false;
        mClay.KnightVisualRef.m_SelectedFX.gameObject.SetActive(false);
        // Every collider on the knight and its children becomes a trigger, so the knight does not
        // physically collide during the walk-in.
        Collider[] colliders = mClay.gameObject.GetComponentsInChildren<Collider>();
        for (int itr = 0; itr < colliders.Length; ++itr)
        {
            colliders[itr].isTrigger = true;
        }

        // Example: a knight at x = 40 with the default distance of 15 gives StartPos.x = 25.
        StartPos.x = mClay.transform.position.x;
        StartPos.x -= FortrexSpawnDistance;
        mClayCutSceneController = mClay.gameObject.AddComponent<CutSceneController>();

        // Let the scene be loaded
        yield return new WaitForEndOfFrame();

        LoadDone();
    }

    public override void LoadDone()
    {
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(EScreen.CombatHUD);
        MonoSingleton<CombatManager>.Instance.PauseBattle(false);
        // Run is the dialog's completion callback, so the Fortrex arrives only after the dialog
        // ends.
        MonoSingleton<DialogManager>.Instance.ShowDialog(m_DialogList, this.Run);
    }

    public override void Run()
    {
        StartCoroutine(PrepareFortrex());
    }

    IEnumerator PrepareFortrex()
    {
        SpawnFortrex();
        /*
         * Not use RTPCSliderEmulator for complexity of showing values in inspector.
         * Instead, manipulate RTPC through direct continous setup
         */
         StartCoroutine(PlayRollingFortrexSound());
		
        // The door handlers are attached only after three frames have passed since SpawnFortrex.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        mCombatFortex.DoorStartOpen += OnDoorStartOpen;
        mCombatFortex.DoorOpened += OnFortrexReady;
    }

    IEnumerator PlayRollingFortrexSound()
    {
        // If the returned source is null, the fade is skipped.
        AudioSource fortrexSound = MonoSingleton<GameAudioManager>.Instance.Play2DSound("Fortrex_Decelerate_SFX");
        Debug.Log(fortrexSound);

         if(fortrexSound != null)
		 {
			// Pitch drops by 0.005 each frame, so from a pitch of 1 the loop runs about 200 frames
			// before the sound is stopped.
			do
			{
				fortrexSound.pitch -= 0.005f;
				yield return null;
			}
			while(fortrexSound.pitch > 0f);
            fortrexSound.Stop();
		 }
    }

    void OnDoorStartOpen()
    {
        // The door sound is played at the Fortrex's transform.
        MonoSingleton<AudioManager>.Instance.PlaySound("Fortrex_OpeningDoor_SFX", mFortrex.transform);
        mCombatFortex.DoorStartOpen -= OnDoorStartOpen;
        base.StopCoroutine("PlayRollingFortrexSound");
    }

    void SpawnFortrex()
    {
        mFortrex = Instantiate(FortrexData.target) as GameObject;
        mCombatFortex = mFortrex.GetComponent<CombatIntroFortrex>();
        FortrexData.Dispose();
        // The negative x scale mirrors the model, which is then turned 90 degrees about world up
        // and placed at StartPos.
        mFortrex.transform.localScale = new Vector3(-1, 1, 1);
        mFortrex.transform.localRotation = Quaternion.AngleAxis(90, Vector3.up);
        mFortrex.transform.position = StartPos;
        StartCam(mFortrex.GetComponent<CombatIntroFortrex>().m_CamTarget);        
    }

    void OnFortrexReady()
    {
        mCombatFortex.DoorOpened -= OnFortrexReady;
        // There are two walking legs, bridge point then spawn point, chained by swapping the
        // OnPositionReached handler.
        mClayCutSceneController.OnPositionReached += OnknightFirstMovementDone;
        mClayCutSceneController.MoveToPosition(mCombatFortex.m_MoveToBridgePoint.transform.position);
    }

    void OnknightFirstMovementDone()
    {
        mClayCutSceneController.OnPositionReached -= OnknightFirstMovementDone;
        mClayCutSceneController.OnPositionReached += OnKnightMovementDone;
        mClayCutSceneController.MoveToPosition(mCombatFortex.m_SpawnPoint.transform.position);
    }

    void OnKnightMovementDone()
    {
        mClayCutSceneController.OnPositionReached -= OnKnightMovementDone;
        EndEvent();
    }

    override protected void EndEvent()
    {
        base.EndEvent();
    }
}
