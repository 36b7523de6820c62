/*
 * Keeps this screen over a world object. Each frame it projects the parent onto the main camera's
 * viewport, adds an offset, and moves the screen's own camera the opposite way. InitInfos must run
 * first with an array holding the parent GameObject and then the TouchPointCube. The Fight button
 * plays a touch point video, saves the zone state, hides the cube and asks the world map for the
 * mission confirmation.
 */
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class TouchpointConfirm : UIScreen
{
    private TouchPointCube m_TouchPointCube;

    private Camera m_ScreenCamera;
    private Camera m_MainCamera;
    private GameObject m_Parent;

    private Vector2 m_SizeDelta;
    private Vector2 m_HalfDelta;

    [Header("Offset from 0.0 to 1.0")]
    public Vector2 m_Offset = new Vector2(0, 0);

    public override void InitInfos(object a_Infos)
    {
        object[] lInfos = (object[])a_Infos;
        m_Parent = lInfos[0] as GameObject;
        m_TouchPointCube = lInfos[1] as TouchPointCube;

        m_MainCamera = Camera.main;
        m_ScreenCamera = m_ScreenCameras[0];
        m_SizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
        m_HalfDelta = new Vector2(m_SizeDelta.x / 2f, m_SizeDelta.y / 2f);

        base.InitInfos(a_Infos);
    }

    private void Update()
    {
        // Camera.main can be null for a while, so it is fetched again each frame until it is
        // found.
        if (m_MainCamera == null || m_Parent == null)
        {
            m_MainCamera = Camera.main;
            return;
        }

        Vector3 lPosition = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);

        lPosition = new Vector3(lPosition.x + m_Offset.x, lPosition.y + m_Offset.y, lPosition.z);

        // Example: size 1000x500 and viewport point (0.75, 0.5) give x = -(750-500) = -250 and y =
        // 0. The camera's z stays the same.
        Vector3 lNewPosition = new Vector3(-(lPosition.x * m_SizeDelta.x - m_HalfDelta.x), -(lPosition.y * m_SizeDelta.y - m_HalfDelta.y), m_ScreenCamera.transform.localPosition.z);

        m_ScreenCamera.transform.localPosition = lNewPosition;
    }

    public void OnClickFight()
    {
        string lSoundID = FrimaEngine.MonoSingleton<TouchPointManager>.Instance.PlayRandomTouchPointVideo();
        FrimaEngine.MonoSingleton<ProgressionManager>.Instance.ZoneProgression.SaveTouchPointActiveState(m_TouchPointCube.m_Zone);
        m_TouchPointCube.gameObject.SetActive(false);
        FrimaEngine.MonoSingleton<WorldMapManager>.Instance.ShowMissionConfirm(false, null, null, ECombatCubeState.STATE_ACTIVE, m_TouchPointCube);
    }
}
