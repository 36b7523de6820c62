/*
 * Holds the tunable values for the knight-summon power: portal and trail effects for each knight,
 * the beam and summon effects, timing and speed values read by OrderOfKnight and EachKnightScript,
 * the three buff values, and the weapon glow color.
 */
using UnityEngine;
using FrimaEngine;

public class OrderOfTheKnightsCodeData : PowerData
{
    public RData m_ArronPortal_FX;
    public RData m_ArronTrail_FX;
    public RData m_AxlPortal_FX;
    public RData m_AxlTrail_FX;
    public RData m_ClayPortal_FX;
    public RData m_ClayTrail_FX;
    public RData m_LancePortal_FX;
    public RData m_LanceTrail_FX;
    public RData m_MacyPortal_FX;
    public RData m_MacyTrail_FX;
    public RData m_Beam_Casting_FX;
    public RData m_OrderOfTheKnight;

    /// <summary>
    /// Seconds between knights in OrderOfKnight.OrderKnights.
    /// </summary>
    public float m_hologrameTimer;
    public float m_MoveToSpeed;
    public float m_RiseSpeed;
    public float m_RiseDuration;

    public float m_SpeedMultiplier;
    public float m_DamageMultiplier;
    public float m_DefenceMultiplier;

    /// <summary>
    /// Applied to the weapon trail colors and particle start colors.
    /// </summary>
    public Color m_WeaponFXColor = Color.blue;
}
