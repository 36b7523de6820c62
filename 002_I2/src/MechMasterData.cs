/*
 * Tuning for the bot-summoning power: bot and effect references, bot damage, speed, attack
 * interval, detection range and patrol radius. m_Caster is hidden from the Inspector.
 */
using FrimaEngine;

using UnityEngine;

public class MechMasterData : PowerData
{
    [HideInInspector]
    public CharacterController m_Caster;
    public RData m_ClayBot;
    public RData m_AaronBot;
    public RData m_MacyBot;
    public RData m_LanceBot;
    public RData m_AxlBot;
    public RData m_ActivationFX;
    public RData m_BotFX;
    public RData m_UnloadBot;
    public float m_BotDamageBonusPercent = 1f;
	public int m_BotFlatDamage = 20;
	public float m_BotSpeed = 1f;
	public float m_BotAttackFrequency = 1f;
    public float m_BptDetectRange = 3f;
    public float m_BotPatrolRadius = 5f;
}
