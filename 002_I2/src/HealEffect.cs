/*
 * Heals the controlled character over time. Init raises MaxHP by the data's percentage, works out
 * a per-tick amount, and heals once straight away. Each frame Update counts the tick timer down
 * and heals again whenever it drops below zero. Every heal spawns a heal FX and a floating number,
 * adds to HP, and reports to analytics when the character is the knight. EffectDone writes back
 * the MaxHP saved in Init.
 */
using UnityEngine;
using TMPro;

public class HealEffect : StatusEffect
{
    int m_HealTickAmount;
    float m_HealTickTimeLeft;
    float m_HealTick;
    /// <summary>
    /// MaxHP before the modifier. EffectDone writes this value back as it is.
    /// </summary>
    int m_InitMaxHp;

    public HealEffect()
    {
    }

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        HealEffectData lT = aData as HealEffectData;

        m_HealTick = lT.m_Tick;
        m_InitMaxHp = m_Controller.MaxHP;
        m_Controller.MaxHP = (int)(m_Controller.MaxHP * (1 + lT.m_MaxHPPercentModifier));
        if (m_HealTick > lT.m_Duration)
        {
            Debug.LogWarning("CharacterController::Heal Function warning: aHealTick must be lower than aDuration");
            m_HealTick = lT.m_Duration;
        }

        if (lT.m_Percentage > 0)
        {
            if (lT.m_Amount > 0)
            {
                Debug.LogWarning("Percentage an Amount is above 0 in HealEffectData. Percentage will be use. Make sure that is what is expected. To use Amount, set Percentage to 0");
            }
            // Uses MaxHP after the modifier and overwrites m_Amount on the data object. For
            // example, MaxHP 200 with a modifier of 0.5 becomes 300, and a Percentage of 0.1 then
            // gives 30.
            lT.m_Amount = Mathf.RoundToInt(m_Controller.MaxHP * lT.m_Percentage);
        }

        if (lT.m_Duration <= 0 || lT.m_Tick <= 0)
        {
            m_HealTickAmount = lT.m_Amount;
        }
        else
        {
            // Spreads the amount over the number of ticks using float division. For example,
            // Amount 30, Duration 3 and Tick 0.5 give 6 ticks of 5 each.
            m_HealTickAmount = Mathf.RoundToInt(lT.m_Amount / (lT.m_Duration / lT.m_Tick));
        }

        if (m_HealTickAmount == 0)
        {
            m_HealTickAmount = 1;
        }
        m_HealTickTimeLeft = 0f;
        // The timer starts at 0, so subtracting this frame's deltaTime makes it negative and the
        // first heal lands inside Init.
        UpdateHeal();

        // If all done, we close the status
        if (mTimeLeft < 0)
        {
            EffectDone();
        }
    }

    void Heal(int aHealAmount)
    {
        // The countdown restarts before the amount check, so a non-positive amount still keeps the
        // tick rhythm.
        m_HealTickTimeLeft = m_HealTick;

        if (aHealAmount <= 0)
        {
            return;
        }

        Transform lT = FXManager.Instance.PlayFX(EFX.KNIGHT_HEAL, m_Controller.transform.position, Vector3.forward, 3).transform;
        lT.parent = m_Controller.transform;

        GameObject lHealText = FXManager.Instance.PlayFX(EFX.FLOATING_HEALTH_TEXT, 2.5f).gameObject;
        lHealText.transform.position = transform.position + new Vector3(0, 2);

        TextMeshProUGUI lHealTextComponent = lHealText.GetComponentInChildren<TextMeshProUGUI>();
        // Shows m_HealTickAmount, which is the value the only caller passes in.
        lHealTextComponent.text = string.Empty + m_HealTickAmount;

        Animator lAnim = lHealText.GetComponentInChildren<Animator>();
        lAnim.Play("FloatingHealthText");

        m_Controller.HP += m_HealTickAmount;
        if (m_Controller.IsKnight())
            AnalyticsManager.BattleAnalytics.OnKnightHealed(m_HealTickAmount);
    }
    void UpdateHeal()
    {
        m_HealTickTimeLeft -= Time.deltaTime;
        if (m_HealTickTimeLeft < 0f)
        {
            Heal(m_HealTickAmount);
        }
    }

    protected override void Update()
    {
        base.Update();
        UpdateHeal();
    }

    protected override void EffectDone()
    {
        m_Controller.MaxHP = m_InitMaxHp;
        base.EffectDone();
    }

}
