/*
 * Confirmation popup that follows a world object on screen and launches its mission once. Each
 * frame Update projects the parent object into the main camera's viewport, adds m_Offset, and
 * moves the screen camera so the popup shifts with it. InitInfos must run first: it stores the
 * mission, the parent object, both cameras and the popup size that Update relies on.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using FrimaEngine;

public class MissionCompletedConfirm : UIScreen
{
    // This is an offset from 0.0 to 1.0
    [Header("Offset from 0.0 to 1.0")]
    public Vector2 m_Offset = new Vector2(0.0f, 0.0f);

    private Camera m_ScreenCamera;
	private Camera m_MainCamera;
	private MissionData m_FightData;
	private GameObject m_Parent;
    private Vector2 m_SizeDelta;
    private Vector2 m_HalfDelta;

    /// <summary>
    /// Set on the first Fight click; nothing here resets it, so later taps are ignored.
    /// </summary>
    private bool m_IsFightLaunched;

    public override void InitInfos(object a_Infos)
	{
		object[] tempInfos = a_Infos as object[];

		// Expects an object[] holding the MissionData at index 0 and the GameObject to follow at
		// index 1.
		m_FightData = tempInfos[0] as MissionData;
		m_Parent = tempInfos[1] as GameObject;

		m_MainCamera = Camera.main;
		m_ScreenCamera = m_ScreenCameras[0];
		// The rect can still be zero-sized at this point, which is why Update checks it again.
		m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
        m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);

        base.InitInfos(a_Infos);
	}

	private void Update()
	{
		// Until the main camera and parent are both available, no frame moves the screen camera;
		// Camera.main is looked up again on each such frame.
		if(m_MainCamera == null || m_Parent == null)
		{
			m_MainCamera = Camera.main;
			return;
		}

        // A size under one pixel means layout had not yet run when InitInfos read it; it is read
        // again here and an error is logged.
        if (m_SizeDelta.x < 1.0f || m_SizeDelta.y < 1.0f)
        {
            m_SizeDelta = new Vector2(gameObject.GetComponent<RectTransform>().rect.width, gameObject.GetComponent<RectTransform>().rect.height);
            m_HalfDelta = new Vector2(m_SizeDelta.x * 0.5f, m_SizeDelta.y * 0.5f);

            Debug.LogError("MissionConfirm::Update. need to set m_SizeDelta. Maybe set this in Start instead of InitInfos");
        }

        // Get the parent object's screen position
        Vector3 animPosViewportVal = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);

        // Offset the screen position by the adjustment value
        animPosViewportVal = new Vector3(animPosViewportVal.x + m_Offset.x,
                                          animPosViewportVal.y + m_Offset.y,
                                            animPosViewportVal.z);

        // calculate pos and convert it to a vector3
        Vector3 newPos = new Vector3
        (
            -(animPosViewportVal.x * m_SizeDelta.x - m_HalfDelta.x),
            -(animPosViewportVal.y * m_SizeDelta.y - m_HalfDelta.y),
            m_ScreenCamera.transform.localPosition.z
        );

        // Apply the modified camera position to the screen camera
        m_ScreenCamera.transform.localPosition = newPos;
    }

	/// <summary>
	/// With fewer than four unlocked powers, powers are assigned automatically and combat starts;
	/// otherwise the power selector scene opens with the mission data.
	/// </summary>
	public void OnClickFight()
	{
        if(!m_IsFightLaunched)
        {
            m_IsFightLaunched = true;

            if ( ProgressionManager.PowerProgressionManager.UnlockedPowerCount < 4 )
            {
                AutoSelectPower();
                LaunchBattle();
            }
            else
            {
                ScreenInfo lNextInfo = new ScreenInfo( EScreen.PowerSelectorCollection, new object[]{
                        m_FightData
                    });

                MonoSingleton<UnityScreenManagerGame>.Instance.ChangeLevel( EScene.PowerSelectorBattle, true, lNextInfo, true, false, true );
            }
        }
    }

    private void AutoSelectPower()
    {
        ReadOnlyCollection<EPower> lPowersArray = ProgressionManager.PowerProgressionManager.UnlockedPower;

        for(int i = 0; i < lPowersArray.Count; i++)
        {
            MonoSingleton<InventoryManager>.Instance.SetPowerAtIndex(i, lPowersArray[i]);
        }
    }

    /// <summary>
    /// For the active tutorial mission combat is not started here, but the game is saved either
    /// way.
    /// </summary>
    private void LaunchBattle()
    {
        TutorialManager battleTutorialManager = MonoSingleton<TutorialManager>.Instance;
        MissionData battleTutorialData = battleTutorialManager.GetCurrentTutorialMission();

        if (battleTutorialManager.IsTutorialActive && battleTutorialData == m_FightData)
        {
        }
        else
        {
            CombatTransitionManager.Instance.BeginCombat(m_FightData);
        }

        MonoSingleton<SaveManager>.Instance.SaveGameData();
    }
}
