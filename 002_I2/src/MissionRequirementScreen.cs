/*
 * Popup that follows a world object and tells the player which level is required. InitInfos reads
 * the level string and the parent, writes three labels and starts their typewriter effects; Update
 * then moves the screen camera each frame so the popup tracks the parent's viewport position plus
 * m_Offset.
 */
using UnityEngine;
using TMPro;
using FrimaEngine;
using Random = UnityEngine.Random;

public class MissionRequirementScreen : UIScreen
{
	// This is an offset from 0.0 to 1.0
	[Header("Offset from 0.0 to 1.0")]
	public Vector2 m_Offset = new Vector2(0.0f, 0.0f);

	private Camera m_ScreenCamera;
	private Camera m_MainCamera;
	private GameObject m_Parent;
	private Vector2 m_SizeDelta;
	private Vector2 m_HalfDelta;

    /// <summary>
    /// Ties a label to its localized text and the typewriter effect that reveals it.
    /// </summary>
    [System.Serializable]
    public struct TextInfo
    {
        public TextMeshProUGUI m_Text;
        public LocalizationID m_LocID;
        public NexTypeWritterEffect m_TypeEffect;
    }

    public TextInfo m_TextInfoTeam;
    public TextInfo m_TextInfoRequiredLevel;
    public TextInfo m_TextInfoLevel;

	public override void InitInfos(object a_Infos)
	{
		// Expects an object[] with the level text at index 0 and the followed GameObject at index
		// 1.
		object[] tempInfos = a_Infos as object[];

		string level = tempInfos[0] as string;
		m_Parent = tempInfos[1] as GameObject;

		m_MainCamera = Camera.main;
		m_ScreenCamera = m_ScreenCameras[0];
		// Uses sizeDelta, which equals the rect size only when the anchors meet at one point.
		m_SizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
		m_HalfDelta = new Vector2(m_SizeDelta.x / 2, m_SizeDelta.y / 2);

        m_TextInfoTeam.m_Text.text = m_TextInfoTeam.m_LocID.Text;
        m_TextInfoTeam.m_TypeEffect.Show();
        m_TextInfoRequiredLevel.m_Text.text = m_TextInfoRequiredLevel.m_LocID.Text;
        m_TextInfoRequiredLevel.m_TypeEffect.Show();
        // The level label shows the passed string as is, not a localized text.
        m_TextInfoLevel.m_Text.text = level;
        m_TextInfoLevel.m_TypeEffect.Show();

        base.InitInfos(a_Infos);
	}

	/// <summary>
	/// There is no null check here, so InitInfos must have set the cameras and parent before the
	/// first frame.
	/// </summary>
	private void Update()
	{
		Vector3 view = m_MainCamera.WorldToViewportPoint(m_Parent.transform.position);
		view = new Vector3(view.x + m_Offset.x,
		                          view.y + m_Offset.y,
		                          view.z);
		Vector3 NewPos = new Vector3(-(view.x * m_SizeDelta.x - m_HalfDelta.x), -(view.y * m_SizeDelta.y - m_HalfDelta.y), m_ScreenCamera.transform.localPosition.z);
		m_ScreenCamera.transform.localPosition = NewPos;
	}
}
