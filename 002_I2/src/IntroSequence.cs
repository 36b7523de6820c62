/*
 * Runs the level intro. PreloadData instantiates the Fortrex asynchronously, and Play must come
 * after that finishes, since it moves mFortrex. Play tweens the camera from the intro start to the
 * end target, plays a rolling sound, and listens for the door events. When the door has opened,
 * the base class is notified. PlayMoveKnights then walks the controlled knight from the Fortrex
 * spawn point to the player spawn. Once the knight arrives and the LevelStart animation time
 * elapses, control returns to the player and completion is reported.
 */
using UnityEngine;
using System.Collections;
using FrimaEngine;

public class IntroSequence : AbstractIntroSequence
{
	public IntroCameraInfo m_IntroCameraInfo;
	public Transform m_FortrexSpawnPosition;
	public Transform m_KnightMovePosition;

	private CombatIntroFortrex 	mFortrex;
	private KnightController 	m_Knight;

	private CombatCamera		mCamera;

	public float m_KnightAnimIntroDuration = 1.5f;

	public override void Play()
	{	
		base.Play();
		
		if(m_IntroCameraInfo == null)
		{
			Debug.LogError("IntroCameraInfo is missing from intro sequence");
			return;
		}

		// Started by name so the StopCoroutine call with that same string in OnDoorStartOpen can
		// end it early.
		StartCoroutine("PlayRollingFortrexSound");

		mFortrex.transform.position = m_FortrexSpawnPosition.position;

		mCamera = (CombatCamera)Camera.main.transform.parent.GetComponent<CombatCamera>();
		mCamera.SetTransform(m_IntroCameraInfo.m_CameraIntroStartTarget);
		mCamera.MoveTo(new CamMoveTo(m_IntroCameraInfo.m_CameraIntroEndTarget, m_IntroCameraInfo.m_CameraIntroTweenDuration, CAM_PRIORITY.LOW), CAM_PRIORITY.LOW);

		mFortrex.GetComponent<CombatIntroFortrex>().DoorOpened += OnFortrexDoorOpened;
		mFortrex.GetComponent<CombatIntroFortrex>().DoorStartOpen += OnDoorStartOpen;
	}

	public override void PlayMoveKnights()
	{
		StartCoroutine(MoveKnights());
	}

	private IEnumerator PlayRollingFortrexSound()
	{
		AudioObject fortrexSound = AudioManager.Instance.PlaySound("Fortrex_Acceleration", transform, 1f, 0f, 0f) as AudioObject;
		if (fortrexSound != null)
		{
			// Pitch drops by 0.005 each frame; from a pitch of 1 it reaches 0 after 200 frames,
			// and then the sound is stopped.
			do
			{
				fortrexSound.pitch -= 0.005F;
				yield return null;
			}
			while (fortrexSound.pitch > 0);
			fortrexSound.Stop();
		}
	}

	private void OnDoorStartOpen()
	{
		AudioManager.Instance.PlaySound("Fortrex_OpeningDoor_SFX", transform, 1f, 0f, 0f);
		// Unsubscribed so the door sound plays only once.
		mFortrex.GetComponent<CombatIntroFortrex>().DoorStartOpen -= OnDoorStartOpen;
		StopCoroutine("PlayRollingFortrexSound");
	}

	public override RData PreloadData()
	{
		StartCoroutine(DoFortrexPreloading());
		// Returns at once while loading continues in the coroutine; mFortrex stays null until the
		// load and Instantiate finish.
		return DataToPreload;
	}

	private IEnumerator DoFortrexPreloading()
	{
		if(DataToPreload.IsLoaded == false)
		{
			yield return DataToPreload.Load();
		}
		mFortrex = ((GameObject)GameObject.Instantiate(DataToPreload.target)).GetComponent<CombatIntroFortrex>();
	}

	private void OnFortrexDoorOpened()
	{
		NotifyOnPreKnightSpawnSequenceDone();
	}

	private IEnumerator MoveKnights()
	{
		// Places the final camera point relative to the knight: a knight at (2,0,-5) with the
		// default offset (0,8,13) gives (2,8,8).
		m_IntroCameraInfo.m_CameraFinalPlacement.position = CombatManager.Instance.GetControlledKnight().transform.position + m_IntroCameraInfo.m_CameraFinalPlacementKnightOffset;

		CamMoveTo lMoveToData = new CamMoveTo(new CamMoveToBase(m_IntroCameraInfo.m_CameraFinalPlacement, m_IntroCameraInfo.m_CameraFinalPlacementTweenDuration, CAM_PRIORITY.LOW));
		mCamera.MoveTo(lMoveToData, CAM_PRIORITY.LOW);

		m_Knight = CombatManager.Instance.GetControlledKnight();
		m_Knight.gameObject.AddComponent<CutSceneController>();
		// The knight is deactivated while it is teleported to the Fortrex spawn point, and
		// reactivated once it is in place.
		m_Knight.gameObject.SetActive(false);
		m_Knight.gameObject.GetComponent<KnightController>().enabled = false;

		// #Bug8878. Disable this AI to prevent it from colliding with Macy. 
		AIKnightController lAI = m_Knight.gameObject.GetComponent<AIKnightController>();
		if (lAI != null)
		{
			lAI.enabled = false;
		}

		m_Knight.transform.position = mFortrex.m_SpawnPoint.position;

		m_Knight.gameObject.SetActive(true);

		Vector3 lBeginFightPos = CombatManager.Instance.GetPlayerSpawnPoint();
		// This subscription is removed only after the animation wait in WaitAndEndCutScene, not in
		// OnKnightMoveDone itself.
		m_Knight.OnDestinationReached += OnKnightMoveDone;
		m_Knight.MoveTo(lBeginFightPos, true);
		
		yield return new WaitForSeconds(0.5f);
		
		yield return null;
	}

	private void OnKnightMoveDone()
	{
		m_Knight.GetAnimator().SetTrigger("LevelStart");

		StartCoroutine(WaitAndEndCutScene());
	}

	/// <summary>
	/// Undoes the setup in MoveKnights: removes the cutscene controller, re-enables the knight and
	/// its AI, and restores input before notifying.
	/// </summary>
	IEnumerator WaitAndEndCutScene()
	{
		yield return new WaitForSeconds(m_KnightAnimIntroDuration);
		m_Knight.OnDestinationReached -= OnKnightMoveDone;
		Destroy(m_Knight.GetComponent<CutSceneController>());
		m_Knight.gameObject.GetComponent<KnightController>().enabled = true;
		
		// #Bug8878. Enable AI again after intro sequence.
		AIKnightController lAI = m_Knight.gameObject.GetComponent<AIKnightController>();
		if (lAI != null)
		{
			lAI.enabled = true;
		}

		m_Knight.IsListeningInput = true;
		NotifyOnSequenceCompleted();
	}
}
