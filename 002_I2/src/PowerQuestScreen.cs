/*
 * Shows the power quests as a horizontal strip in a scroll container, keeping only two quest
 * panels alive and recycling them as the player scrolls. Start sizes the container for every
 * quest, builds panels for the first two and works out the scroll limit. Each Update runs Snap,
 * which turns the container position into a current quest index and, in the end zones or when
 * off-center, swaps panels in or out. UnLoadSpecificQuest parks a removed panel in a single-slot
 * pool, and LoadPowerQuest takes it back before instantiating anything new. OnEnterQuestScreen
 * must run before the first Update, because Snap writes to the list it creates.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using FrimaEngine;
using System.Collections;

/// <summary>
/// Main screen of the Power Quests.
/// </summary>
public class PowerQuestScreen : MonoBehaviour
{
    public GameObject m_PowerIconTemplate;
    public PowerInfoPanel m_powerInfoPanel;
    public GameObject m_IconQuest;
    public RectTransform m_ScrollContainer;
    public RectTransform m_ScrollView;

    public AnchorList[] m_AnchorPreSetting;

    /// <summary>
    /// Offset added to every panel position; only x is ever set, in GetPowerQuestLayout.
    /// </summary>
    private Vector3 TAB_INITIAL_QUEST;
    public Vector3 GAP_BETWEEN_QUEST = new Vector3(1500.0f, 0.0f, 0.0f);
    public float SnapPositionRatio = 0.05f;

    /// <summary>
    /// Container x recorded one second after Start; Snap measures scroll distance from it, and it
    /// reads 0 until then.
    /// </summary>
    private float m_InitialScrollPosition;
    private UnityEngine.UI.ScrollRect m_ScrollViewRect;
    public float MaxZoneX;
    private int m_NbQuests;
    private List<PowerQuestUIData> m_PowerQuests;
    private int m_CurrentIndex;
    private PowerQuestData[] m_QuestTab;
    private List<int> m_QuestSeen;
    /// <summary>
    /// Number of quest panels kept instantiated at once; the rest are built as the current index
    /// moves.
    /// </summary>
    private int m_NbMaxItem = 2;

    public float SnapMinDistance = 50.0f;
    public float SnapMaxDistance = 100.0f;

    //*************************************************
    //Unity method for Monobehavior
    //*************************************************

    void Start()
    {
        m_QuestTab = MonoSingleton<ProgressionManager>.Instance.PowerQuestProgression.m_PowerQuests.m_Quests;
        m_PowerQuests = new List<PowerQuestUIData>();

        m_NbQuests = m_QuestTab.Length;

        // Sizes the container for all quests and moves it back to x = 0 before any panel is built.
        SetScrollContainerWidth(m_NbQuests);

        // Only the first m_NbMaxItem quests get panels here, so m_QuestTab needs at least that
        // many entries.
        for (int i = 0; i < m_NbMaxItem; i++)
        {
            PowerQuestUIData go = GetPowerQuestLayout(i);
            m_PowerQuests.Add(go);
        }
		
		// Most negative container x, reached at the last quest: with a 1500 gap and 5 quests it is
		// -6000.
		MaxZoneX = -(GAP_BETWEEN_QUEST.x * (m_NbQuests - 1));

        StartCoroutine(InitializScrollPosition());
    }

    public void OnEnterQuestScreen()
    {
        m_QuestSeen = new List<int>();
    }

    public void OnExitQuestScreen(string aExitCondition)
    {
        return;
    }

    private PowerQuestUIData GetPowerQuestLayout(int aIndexPowerQuest)
    {
        // m_AnchorPreSetting is read with the same index, so it needs one AnchorList per quest.
        PowerQuestData data = m_QuestTab[aIndexPowerQuest];

        GameObject questImage = LoadPowerQuest(data);
        var tmpGo = questImage.GetComponent<PowerQuestUIData>();
        tmpGo.gameObject.SetActive(true);

        // A failing init is only logged, so the panel is still given its sprite, parented and
        // placed with whatever state it reached.
        try
        {
            tmpGo.InitPowerQuest(m_PowerIconTemplate, m_powerInfoPanel, data, aIndexPowerQuest, m_AnchorPreSetting[aIndexPowerQuest]);
        }
        catch (System.Exception e)
        {
            Debug.LogError("PowerQuestScreen::GetPowerQuestLayout. Error Initialising PowerQuestUIData. aIndexPowerQuest: "
                            + aIndexPowerQuest + "Exception " + e);
        }

        // The sprite is added under this folder prefix, and UnLoadSpecificQuest releases it under
        // the same prefix.
        tmpGo.m_QuestImage.sprite = SpriteResourcesManager.Instance.AddTextureReference("Screens/Quests/Sprite_SD/" + data.m_QuestImageSprite);

        //use data
        tmpGo.gameObject.transform.SetParent(this.transform);
        tmpGo.gameObject.transform.localScale = Vector3.one;

        // Shifts every panel by the same ratio of the leftover width: a 2000 wide view, a 1000
        // wide image and ratio 0.05 give 100 - 50 = 50, so quest 2 lands at x = 3050.
        TAB_INITIAL_QUEST.x = m_ScrollView.rect.size.x * SnapPositionRatio - tmpGo.m_QuestImage.rectTransform.rect.size.x * SnapPositionRatio;
        tmpGo.gameObject.transform.localPosition = GAP_BETWEEN_QUEST * aIndexPowerQuest + TAB_INITIAL_QUEST;

        return tmpGo;
    }

    private IEnumerator InitializScrollPosition()
    {
        yield return new WaitForSeconds(1.0f);

        m_InitialScrollPosition = m_ScrollContainer.localPosition.x;
        m_ScrollViewRect = m_ScrollView.gameObject.GetComponent<ScrollRect>();
    }

    /// <summary>
    /// Last index Snap recorded, so the seen list is only checked when the index changes.
    /// </summary>
    int m_LastIndex = -1;
    /// <summary>
    /// Index at which panels were last recycled; it keeps Snap from recycling again while the index
    /// stays the same.
    /// </summary>
    int m_IndexUnLoaded = -1;
    /// <summary>
    /// Fraction of the gap the container may drift from a quest's center before panels are
    /// recycled: 0.1 × 1500 = 150 units.
    /// </summary>
    float m_DistanceVirtualPoolingFactor = 0.1f;
    private void Snap()
    {

        //find the index of the current quest
        m_CurrentIndex = (int)(-m_ScrollContainer.localPosition.x / GAP_BETWEEN_QUEST.x);
        // The cast truncates toward zero: x = -3200 gives 2, any x from -1499 to 1499 gives 0, and
        // x = 1600 gives -1, which is clamped here.
        if (m_CurrentIndex < 0)
        {
            m_CurrentIndex = 0;
        }

        if (m_CurrentIndex != m_LastIndex)
        {
            if (m_QuestSeen.IndexOf(m_CurrentIndex) < 0)
            {
                m_QuestSeen.Add(m_CurrentIndex);
            }

            m_LastIndex = m_CurrentIndex;
        }

        //snap when at the first or the last element
        if ((m_ScrollContainer.localPosition.x < MaxZoneX) || (m_ScrollContainer.localPosition.x > -1.0f))
        {
            // Past either end (x below MaxZoneX or above -1) panels are recycled once for this
            // index and the centering check is skipped.
            if (m_IndexUnLoaded != m_CurrentIndex)
            {
                UnLoadPowerQuest();
                m_IndexUnLoaded = m_CurrentIndex;
            }
            return;

        }

        //snapp when not in the middle
        float distToCenter = GAP_BETWEEN_QUEST.x * m_CurrentIndex;
        // Distance scrolled from the recorded start, compared with where the current quest sits:
        // with start 0, x = -3200 and index 2 this gives |3000 - 3200| = 200.
        float dist = Mathf.Abs(m_ScrollContainer.localPosition.x - m_InitialScrollPosition);
        float finalDistToCenter = Mathf.Abs(distToCenter - dist);


        // 200 exceeds 150, so panels are recycled; at x = -3100 the difference of 100 leaves them
        // alone.
        if (finalDistToCenter > GAP_BETWEEN_QUEST.x * m_DistanceVirtualPoolingFactor)
        {
            if (m_IndexUnLoaded != m_CurrentIndex)
            {
                UnLoadPowerQuest();
                m_IndexUnLoaded = m_CurrentIndex;
            }
            return;
        }
    }


    void GoToClosestIndex(float aMaxDistance)
    {
        //this function is called when the user is 
        //   far from the center of the element
        //   close to the end of the element

        Vector3 tmpPosition = m_ScrollContainer.localPosition;
        tmpPosition.x = (m_InitialScrollPosition - aMaxDistance);
        m_ScrollContainer.localPosition = tmpPosition;

        m_ScrollViewRect.StopMovement();
    }
    void AutomaticDrag(float aDistance, float aMinDistance)
    {
        //automatic drag the screen so to the center of the indes is always centered

        float ratio = 0.15f;

        //the user is close to the center, just snap it
        if (aDistance <= SnapMinDistance)
        {
            GoToClosestIndex(aMinDistance);
            return;
        }
        //if the user is close to the next quest, snap to it
        if (aDistance > GAP_BETWEEN_QUEST.x * 0.5f)
        {
            aDistance = GAP_BETWEEN_QUEST.x - aDistance;
            if (aDistance <= SnapMaxDistance)
            {
                aMinDistance += GAP_BETWEEN_QUEST.x;
                GoToClosestIndex(aMinDistance);
                return;
            }

            aDistance *= -1.0f;
        }

        Vector3 finalPosition = m_ScrollContainer.localPosition;
        finalPosition.x += ratio * aDistance;
        m_ScrollContainer.localPosition = finalPosition;
    }

    /// <summary>
    /// Takes the pooled panel if UnLoadSpecificQuest left one, otherwise instantiates the quest's
    /// visual; either way the object is parented here and reset to scale one at the origin before
    /// GetPowerQuestLayout places it.
    /// </summary>
    private GameObject LoadPowerQuest(PowerQuestData aData)
    {
		GameObject currentQuest;
		if (m_PowerQuestPooled != null)
		{
			currentQuest = m_PowerQuestPooled.gameObject;
			m_PowerQuestPooled = null;
		}
		else
		{
			currentQuest = Object.Instantiate(aData.m_AssociatedVisual.target) as GameObject;
		}
		currentQuest.transform.SetParent(this.transform);
		currentQuest.transform.localScale = Vector3.one;
		currentQuest.transform.localPosition = Vector3.zero;
		return currentQuest;
    }

    private void UnLoadPowerQuest()
    {
        // Direction comes from comparing with the index of the last recycle: a higher current
        // index means scrolling forward, a lower one backward, and an equal one does nothing.
        if (m_IndexUnLoaded < m_CurrentIndex)
        {
			// Recycling happens only while the current index is at most Length - m_NbMaxItem: with
			// 5 quests, up to index 3.
			if (m_CurrentIndex <= m_QuestTab.Length - m_NbMaxItem)
			{
	            UnLoadFirstPowerQuest();		
			}
        }
        else 
        {
            if (m_IndexUnLoaded > m_CurrentIndex)
            {
                if (m_CurrentIndex <= m_QuestTab.Length - m_NbMaxItem)
                {
                    UnLoadLastPowerQuest();
                }
            }
        }        
        
    }
    private void UnLoadFirstPowerQuest()
    {
        // Counts panels kept so far, so the next mismatched one is removed at the position right
        // after them.
        int counter = 0;
        for (int i = 0; i < m_NbMaxItem; i++)
        {
            // A panel is kept when its image texture name equals the sprite name of the quest at
            // the same offset from the current index; otherwise it is replaced by a layout for the
            // quest at current + 1 + i, appended at the end.
            if (m_PowerQuests[i].m_QuestImage.mainTexture.name == m_QuestTab[m_CurrentIndex + i].m_QuestImageSprite)
            {
                counter++;
            }
            else
            {
                UnLoadSpecificQuest(0 + counter);
                m_PowerQuests.Add(GetPowerQuestLayout(m_CurrentIndex + 1 + i));
            }
        }
    }
    private void UnLoadLastPowerQuest()
    {
        // Each pass drops the last panel and inserts one at the front, first for current + 1 and
        // then for current, so index 3 leaves the list as quests 3 and 4.
        for (int i = 0; i < m_NbMaxItem; i++)
        {
            UnLoadSpecificQuest(m_PowerQuests.Count - 1);
			m_PowerQuests.Insert(0, GetPowerQuestLayout(m_CurrentIndex + 1 - i));
        }
    }
    
    /// <summary>
    /// Single-slot pool: each unload overwrites it and each load empties it, so unloads and loads
    /// must alternate for every object to be reused.
    /// </summary>
    private PowerQuestUIData m_PowerQuestPooled;
    private void UnLoadSpecificQuest(int aIndex)
    {
        PowerQuestUIData currentPowerQuest = m_PowerQuests[aIndex];

        //delete reference pool
        SpriteResourcesManager.Instance.DeleteReference("Screens/Quests/Sprite_SD/" + currentPowerQuest.m_QuestImage.sprite.name);

		// The panel becomes the pooled one, is cleaned for reuse and is dropped from the live
		// list.
		m_PowerQuestPooled = currentPowerQuest;
		m_PowerQuestPooled.CleanPowerQuest(); //erease what has been garbaged
        m_PowerQuests.Remove(currentPowerQuest);
    }

    private void SetScrollContainerWidth(int aLenght)
    {
        Vector2 tmpVector2;
        tmpVector2.y = m_ScrollContainer.sizeDelta.y;
        // Width covers each quest plus the gaps between them: gap 1500, a starting width of 600
        // and 5 quests give 2100 × 5 - 1500 = 9000.
        tmpVector2.x = (GAP_BETWEEN_QUEST.x + m_ScrollContainer.sizeDelta.x) * aLenght - GAP_BETWEEN_QUEST.x;
        m_ScrollContainer.sizeDelta = tmpVector2;
        m_ScrollContainer.localPosition = Vector3.zero;
    }

    //*************************************************
    //Unity methods for MonoBehavior
    //*************************************************   
    private void Update()
    {
        Snap();
    }
}
