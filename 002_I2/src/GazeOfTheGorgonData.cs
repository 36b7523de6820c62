/*
 * Tuning for Gaze of the Gorgon: FX references, a material for petrified targets, delays and
 * durations for the aura, shield, hitzone and petrify stages, and the SFX linkage names played at
 * each stage.
 */
using UnityEngine;
using FrimaEngine;
using UnityEngine.Serialization;

public class GazeOfTheGorgonData : PowerData
{
    public RData m_Hitzone;
    public RData m_AuraFx;
    public RData m_ShieldFx;
	public RData m_ImpactFx;
    public RData m_SmallExplodeFx;
    public RData m_LargeExplodeFx;

    public RData m_PetrifiedMaterial;

    public float m_AuraFxDelay = 0.95f;

    /// <summary>
    /// By default the hitzone is turned 90 degrees about X.
    /// </summary>
    public Vector3 m_HitzoneLocalRotation = new Vector3(90,0,0);

    public float m_ShieldCreationDelay = 0.75f;
    public float m_HitFxDuration = 5.0f;

    public float m_HitzoneCreationDelay = 0.2f;

    public float m_PetrifiedEffectDuration = 8.0f;

    public string m_AuraSfxLinkage = "AuraSfx";
    public string m_ShieldSfxLinkage = "ShieldSfx";
    public string m_PetrifiedInSfxLinkage = "PetrifiedInSfx";
    public string m_PetrifiedOutSfxLinkage = "PetrifiedOutSfx";
}
