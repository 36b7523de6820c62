/// <summary>
/// Crit chance and crit damage bonuses for the crit modifier effect.
/// </summary>
public class CriticalModifierEffectData : StatusEffectData
{
	public float CriticalChanceBonus;
	public float	m_CriticalDamageBonus;
}
