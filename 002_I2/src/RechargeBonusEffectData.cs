/// <summary>
/// Bonus value that RechargeBonusEffect passes to AddRechargeBonus.
/// </summary>
public class RechargeBonusEffectData : StatusEffectData
{
    public float m_RechargeModifier;
}
