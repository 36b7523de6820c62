/*
 * Drives one mission node on the world map. It registers with WorldMapManager in Start. Each
 * frame, while its trigger box is enabled, it measures the distance from WorldMapManager's
 * m_Fortrex to itself: coming within the detection distance opens the mission confirmation once,
 * and moving away closes it, with m_MissionConfirmActive latching between the two. The
 * Set...CombatCube methods set the state, the click box and the effects, and the current
 * ECombatCubeState is passed along with FightData whenever the confirmation is shown or hidden.
 */
using UnityEngine;
using System;
using FrimaEngine;

public class CombatCube : MonoBehaviour 
{
	public event Action					OnFightActivated;
	public int							m_Id;
    public RData                        m_MissionData;

	CombatCubeReference 				Reference = null;

    BoxCollider                     	m_ClickBox;

    MissionData m_FightData;

    /// <summary>
    /// Set while a tutorial step holds back the confirmation; Update then calls ShowMissionConfirm
    /// every frame until the step changes.
    /// </summary>
    bool m_CheckTutoStep = false;

	bool								m_MissionConfirmActive = false;

	ECombatCubeState					m_CombatCubeState;

    void Awake()
    {
        InitClickBox();
    }

    void Start()
    {
        MonoSingleton<WorldMapManager>.Instance.RegisterCombatCube(this);
    }

    public MissionData FightData
    {
        get
        {
            // Resolved from m_MissionData on first read; if the target is not a MissionData the
            // field stays null and the cast is retried on the next read.
            if (m_FightData == null)
            {
                m_FightData = m_MissionData.target as MissionData;
            }

            return m_FightData;
        }

        set
        {
            m_FightData = value;
        }
    }


	public void SetActiveCombatCube()
	{
		Reference = GetComponent<CombatCubeReference>();
		ClickBox.enabled = true;

		m_CombatCubeState = ECombatCubeState.STATE_ACTIVE;
	}

    public void SetActiveCombatCubeFromInactive()
    {
        Reference = GetComponent<CombatCubeReference>();

        Reference.FXActivated.SetActive(true);
        Reference.AnimationRef.enabled = true;

        ClickBox.enabled = true;

        m_CombatCubeState = ECombatCubeState.STATE_ACTIVE_FROM_INACTIVE;
    }

	public void SetInactiveCombatCube()
	{
		Reference = GetComponent<CombatCubeReference>();
		
		Reference.FXActivated.SetActive(false);
		Reference.AnimationRef.enabled = false;

		ClickBox.enabled = false;

		m_CombatCubeState = ECombatCubeState.STATE_INACTIVE;
	}
	
	public void SetCompletedCombatCube()
	{
		Reference = GetComponent<CombatCubeReference>();

		Reference.FXActivated.SetActive(false);
		Reference.IconScreen.material = Reference.MaterialOff;

        // Completed nodes stay clickable, so the confirmation still opens for them, with
        // STATE_COMPLETED passed on.
        ClickBox.enabled = true;

		m_CombatCubeState = ECombatCubeState.STATE_COMPLETED;
	}

	public void ShowMissionConfirm()
	{
		if (OnFightActivated != null)
		{
			OnFightActivated();
		}

        // OnFightActivated has already fired above, so while this tutorial gate holds it fires
        // again on each retried frame.
        if(FightData.name.Contains("Onboarding_02") 
            && MonoSingleton<TutorialManager>.Instance.IsTutorialActive 
            && MonoSingleton<TutorialManager>.Instance.GetCurrentSubStep() == ETutorialStep.MoveToEvaMission)
        {
            m_CheckTutoStep = true;
            return;
        }

        m_CheckTutoStep = false;

        MonoSingleton<WorldMapManager>.Instance.ShowMissionConfirm(true, FightData, gameObject, m_CombatCubeState);

	}

    void Update()
    {
        CheckTutoStepShowMissionDelay();

		if(ClickBox.enabled)
		{
			if(!m_MissionConfirmActive)
			{
				// Strict comparisons here and below mean a distance exactly equal to the threshold
				// changes nothing in either direction.
				if(Vector3.Distance(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position, transform.position)
				   < MonoSingleton<WorldMapManager>.Instance.m_CombatCubeDetectionDistance)
				{
					m_MissionConfirmActive = true;
					ShowMissionConfirm();
				}
			}
			else
			{
				if(Vector3.Distance(MonoSingleton<WorldMapManager>.Instance.m_Fortrex.transform.position, transform.position)
				   > MonoSingleton<WorldMapManager>.Instance.m_CombatCubeDetectionDistance)
				{
					m_MissionConfirmActive = false;
					
					MonoSingleton<WorldMapManager>.Instance.ShowMissionConfirm(false, FightData, gameObject, m_CombatCubeState);
				}
			}
		}
    }

    void CheckTutoStepShowMissionDelay()
    {
        if (!m_CheckTutoStep)
            return;

        ShowMissionConfirm();
    }

    public BoxCollider ClickBox 
    {
        get
        {
            // Runs on every access, and Update reads ClickBox each frame, so once WorldMapManager
            // exists the box size is reapplied from it every frame.
            InitClickBox();
            return m_ClickBox;
        }
    }

    void InitClickBox()
    {
        // Lookup or creation, trigger setup and enabling happen only the first time, so a box
        // disabled by SetInactiveCombatCube is not re-enabled by this getter.
        if ( null == m_ClickBox )
        {
            m_ClickBox = gameObject.GetComponent<BoxCollider>();
            if (null == m_ClickBox)
            {
                m_ClickBox = gameObject.AddComponent<BoxCollider>();
            }
            m_ClickBox.isTrigger = true;
            m_ClickBox.enabled = true;
        }

        if (MonoSingleton<WorldMapManager>.IsInstantiated)
        {
            m_ClickBox.size = MonoSingleton<WorldMapManager>.Instance.m_CombatCubeClickColBoxSize;
        }
    }
}
