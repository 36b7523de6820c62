/*
 * Saves the current recharge rate, then adds the data's bonus in Init. EffectDone sets the rate
 * back to the saved value rather than subtracting the bonus.
 */
using UnityEngine;

public class RechargeBonusEffect : StatusEffect 
{
    private RechargeBonusEffectData m_TypedData;
    private float m_OldValue;

    public RechargeBonusEffect()
    {
    }
	
	public override void Init(StatusEffectData aStatusData)
	{
		base.Init(aStatusData);
        m_TypedData = aStatusData as RechargeBonusEffectData;
        m_OldValue = m_Controller.GetRechargeRate();
        m_Controller.AddRechargeBonus(m_TypedData.m_RechargeModifier);
	}
	
	protected override void EffectDone()
	{
        m_Controller.SetRechargeRate(m_OldValue);
		base.EffectDone();
	}
}
