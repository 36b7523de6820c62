using System;
using System.Collections.Generic;
using FrimaEngine;
using TMPro;
using UnityEngine;

public class TutorialPowerChargePopup : UIScreen
{
    public LocalizationID m_Hold;
    public LocalizationID m_Release;
    public TextMeshProUGUI m_ActionText;
    public List<GameObject> m_HoldObject;
    public List<GameObject> m_ReleaseObject;

    private KnightController m_ControlledKnight; //La ref au knight actif du début nous est utile à l'unsubscribe:l'action chargée va changer de Knight actif mais le tuto continue encore pour affiner l'attaque chargée
    private CharacterController m_ArrowEnemy;
    private Coroutine m_ArrowCoroutine;

    public event Action OnCloseButtonClick;

    public void Start()
    {
        MonoSingleton<ProgressionManager>.Instance.UnlockChargeAttack();

        m_ControlledKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        m_ControlledKnight.DeathReached += CharacterDead;
        m_ControlledKnight.OnChargeReady += AttackCharged;
        m_ControlledKnight.OnChargeAttackReleased += Hide;

        MonoSingleton<CombatTransitionManager>.Instance.OnUnloadFight += Hide;
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += Hide;

        MonoSingleton<CombatManager>.Instance.GamePaused += HideArrow;
        MonoSingleton<CombatManager>.Instance.GameResumed += ShowArrow;

        m_ActionText.text = m_Hold.Text;

        ActivateHoldReleaseObjects(true);

        MonoSingleton<AnalyticsManager>.Instance.BeginLogEvent(AnalyticsEvent.TutorialChargeAttack);
    }

    private void Update()
    {
        if (m_ArrowEnemy != null)
        {
            return;
        }

        m_ArrowEnemy = CombatEnemyUtil.GetClosestEnemy(MonoSingleton<CombatManager>.Instance.GetControlledKnight().transform.position, new List<CharacterController> { m_ArrowEnemy });
        if (m_ArrowEnemy == null)
        {
            return;
        }

        Debug.Log("ENEMY NEW : " + m_ArrowEnemy.gameObject.name);
        m_ArrowEnemy.DeathReached += CharacterDead;

        MonoSingleton<TutorialManager>.Instance.ShowTutorialArrow(m_ArrowEnemy.transform, Camera.main, TutorialArrowScreen.ArrowOrientation.Down, 120);
    }

    private void HideArrow()
    {
        this.gameObject.SetActive(false);
        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
    }

    private void ShowArrow()
    {
        this.gameObject.SetActive(true);
    }

    private void AttackCharged()
    {
        m_ControlledKnight.OnChargeReady -= AttackCharged;
        m_ActionText.text = m_Release.Text;

        ActivateHoldReleaseObjects(false);
    }

    private void ActivateHoldReleaseObjects(bool aHold)
    {
        for (int i = 0; i < m_HoldObject.Count; i++)
        {
            m_HoldObject[i].SetActive(aHold);
        }

        for (int i = 0; i < m_ReleaseObject.Count; i++)
        {
            m_ReleaseObject[i].SetActive(!aHold);
        }
    }

    private void CharacterDead(CharacterController aEnemy)
    {
        if (m_ArrowEnemy != null)
        {
            m_ArrowEnemy.DeathReached -= CharacterDead;
        }

        if (aEnemy == m_ArrowEnemy)
        {
            MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
            m_ArrowEnemy = null;
        }
        else
        {
            m_ControlledKnight.DeathReached -= CharacterDead;
            Hide();
        }
    }

    private void Hide()
    {
        if (m_ArrowEnemy != null)
        {
            m_ArrowEnemy.DeathReached -= CharacterDead;
        }

        MonoSingleton<CombatManager>.Instance.GamePaused -= HideArrow;
        MonoSingleton<CombatManager>.Instance.GameResumed -= ShowArrow;

        MonoSingleton<CombatTransitionManager>.Instance.OnUnloadFight -= Hide;
        m_ControlledKnight.DeathReached -= CharacterDead;
        m_ControlledKnight.OnChargeReady -= AttackCharged;
        m_ControlledKnight.OnChargeAttackReleased -= Hide;
        MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= Hide;

        MonoSingleton<TutorialManager>.Instance.HideTutorialMarker();
        MonoSingleton<UnityScreenManagerGame>.Instance.HideWidgetScreen(this);

#if ENABLE_ANALYTICS
        string[] lParameters;
        MonoSingleton<AnalyticsManager>.Instance.CreateParameterArray(2, out lParameters, true);
        MonoSingleton<AnalyticsManager>.Instance.SetupParameter("Duration", MonoSingleton<AnalyticsManager>.Instance.GetEventDuration(AnalyticsEvent.TutorialChargeAttack).ToString(), 2, ref lParameters);
        MonoSingleton<AnalyticsManager>.Instance.EndLogEventWithParameters(AnalyticsEvent.TutorialChargeAttack, lParameters);
#endif
    }
}
